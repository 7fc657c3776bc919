/*
 * Tests drive the encoder only through the FileEncoder base type, which Program.LoadEncoder finds
 * by reflection. Helpers build a record whose bytes count up from 0 and a file content of fresh
 * ValueAttribute objects. The tests then check which lengths and element counts CanWriteData
 * accepts, which value each element receives, and how WriteInFile copes with null elements,
 * refusing attributes and mismatched sizes. One test runs Program.Main with console output
 * captured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaultEncoder.Example;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using Xunit;

namespace FaultEncoder.Tests
{
    public class FaultEncoderTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test loads its own encoder.
        /// </summary>
        private readonly FileEncoder _encoder = Program.LoadEncoder();

        [Fact]
        public void CanWriteDataAcceptsTheBasicAndExtendedLayoutsOnly()
        {
            foreach (int length in new[] { 80, 150 })
            {
                foreach (int count in new[] { 40, 75 })
                {
                    // Every pairing of the two lengths with the two counts is accepted, including
                    // mixed ones such as an 80-byte record with 75 elements.
                    Assert.True(_encoder.CanWriteData(Content(Attributes(count)), Record(length)));
                }
            }
            Assert.False(_encoder.CanWriteData(Content(Attributes(40)), null));
            Assert.False(_encoder.CanWriteData(null, Record(80)));
            Assert.False(_encoder.CanWriteData(Content(Attributes(40)), Record(79)));
            // Shows that the element count, and not only the record length, must match a layout.
            Assert.False(_encoder.CanWriteData(Content(Attributes(41)), Record(80)));
        }

        [Fact]
        public void WriteInFileDecodesABasicRecord()
        {
            List<ValueAttribute> attributes = Attributes(40);
            _encoder.WriteInFile(Content(attributes), Record(80));
            AssertDecoded(attributes, 40);
        }

        [Fact]
        public void WriteInFileDecodesAnExtendedRecord()
        {
            List<ValueAttribute> attributes = Attributes(75);
            _encoder.WriteInFile(Content(attributes), Record(150));
            AssertDecoded(attributes, 75);
        }

        [Fact]
        public void ExampleLoadsTheEncoderAndPrintsTheValuesOrTheRefusal()
        {
            string recordFile = Path.GetTempFileName();
            File.WriteAllBytes(recordFile, Record(150));
            StringWriter output = new StringWriter();
            // Redirects console output so the printed lines can be counted and compared.
            Console.SetOut(output);

            Assert.Equal(0, Program.Main(new[] { recordFile, "75" }));
            string[] lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(75, lines.Length);
            // For element 74, bytes 148 and 149 give (148 << 8) + 149 = 38037.
            Assert.Equal("74: " + Expected(74), lines[74]);

            // The same 150-byte record with 41 elements is refused, so Main returns 1 after
            // printing the refusal.
            Assert.Equal(1, Program.Main(new[] { recordFile, "41" }));
            File.Delete(recordFile);
        }

        [Fact]
        public void NullElementsAndRefusedValuesDoNotStopTheRest()
        {
            List<ValueAttribute> attributes = Attributes(75);
            IFileContent fileContent = Content(attributes);
            foreach (int index in new[] { 5, 55 })
            {
                // Index 5 becomes a null element and index 6 an attribute that throws; index 55
                // and 56 get the same treatment.
                fileContent.GetContent()[index] = null;
                fileContent.GetContent()[index + 1] = new FileContentElement(new RefusingAttribute());
            }

            _encoder.WriteInFile(fileContent, Record(150));
            // Elements 7 and 57 still receive their values, so WriteInFile goes on past both kinds
            // of fault.
            Assert.Equal(Expected(7), (ushort)attributes[7].Value);
            Assert.Equal(Expected(57), (ushort)attributes[57].Value);
        }

        [Fact]
        public void WriteInFileWritesWhatBothTheRecordAndTheContentHold()
        {
            // A basic record on the extended layout: the extended elements get 0.
            List<ValueAttribute> extended = Attributes(75);
            _encoder.WriteInFile(Content(extended), Record(80));
            AssertDecoded(extended, 40);
            // Elements beyond the basic record's 40 are written as 0, not left null.
            Assert.All(extended.Skip(40), attribute => Assert.Equal((ushort)0, attribute.Value));

            // An extended record on the basic layout: the basic part only.
            List<ValueAttribute> basic = Attributes(40);
            _encoder.WriteInFile(Content(basic), Record(150));
            AssertDecoded(basic, 40);
        }

        [Fact]
        public void WriteInFileLeavesEveryValueUntouchedForAnotherLength()
        {
            List<ValueAttribute> attributes = Attributes(40);
            _encoder.WriteInFile(Content(attributes), Record(79));
            // A 79-byte record matches no layout, so every value stays null.
            Assert.All(attributes, attribute => Assert.Null(attribute.Value));
        }

        // A record whose byte i holds i, so that element e takes bytes 2e and 2e + 1.
        private static byte[] Record(int length)
        {
            // No length used here exceeds 150, so the byte values never wrap.
            return Enumerable.Range(0, length).Select(i => (byte)i).ToArray();
        }

        // The first value of each 20-byte snapshot (elements 0, 10 .. 40) comes from its low byte
        // only; the others are big-endian.
        private static int Expected(int element)
        {
            // Example: element 10 gives 2 * 10 + 1 = 21, element 11 gives (22 << 8) + 23 = 5655.
            // Elements 50, 60 and 70 are still big-endian.
            return element % 10 == 0 && element <= 40 ? 2 * element + 1 : (2 * element << 8) + 2 * element + 1;
        }

        private static void AssertDecoded(List<ValueAttribute> attributes, int count)
        {
            for (int element = 0; element < count; element++)
            {
                Assert.Equal(Expected(element), (ushort)attributes[element].Value);
            }
        }

        private static List<ValueAttribute> Attributes(int count)
        {
            return Enumerable.Range(0, count).Select(i => new ValueAttribute()).ToList();
        }

        private static IFileContent Content(IEnumerable<IAttribute> attributes)
        {
            // Wraps each attribute in its own element, in order, so element index equals attribute
            // index.
            return new FileContent(attributes.Select(attribute => new FileContentElement(attribute)).ToList());
        }

        private class RefusingAttribute : IAttribute
        {
            public void ChangeFrom(object source, object value)
            {
                // Stands for a host attribute that refuses any value by throwing.
                throw new ArgumentException("Refused");
            }
        }
    }
}
