// Does the host's part for a try: loads the encoder as a host loads a plug-in, hands it a record
// file and a file content of fresh attributes, and prints what it wrote.
// Usage: dotnet run --project example -- RECORD_FILE ELEMENT_COUNT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;

namespace FaultEncoder.Example
{
    public static class Program
    {
        public static FileEncoder LoadEncoder()
        {
            Type encoderType = Assembly.Load("FaultEncoder").GetTypes().Single(type => type.IsSubclassOf(typeof(FileEncoder)));
            return (FileEncoder)Activator.CreateInstance(encoderType);
        }

        public static int Main(string[] args)
        {
            byte[] fileData = File.ReadAllBytes(args[0]);
            List<ValueAttribute> attributes = new List<ValueAttribute>();
            List<FileContentElement> elements = new List<FileContentElement>();
            int elementCount = int.Parse(args[1]);
            for (int i = 0; i < elementCount; i++)
            {
                attributes.Add(new ValueAttribute());
                elements.Add(new FileContentElement(attributes[i]));
            }

            FileEncoder encoder = LoadEncoder();
            IFileContent fileContent = new FileContent(elements);
            if (!encoder.CanWriteData(fileContent, fileData))
            {
                Console.WriteLine("Refused: a record of " + fileData.Length + " bytes does not fit " + elements.Count + " elements.");
                return 1;
            }

            encoder.WriteInFile(fileContent, fileData);
            for (int i = 0; i < attributes.Count; i++)
            {
                Console.WriteLine(i + ": " + attributes[i].Value);
            }
            return 0;
        }
    }
}
