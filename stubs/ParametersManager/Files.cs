// Stand-in for the host program (a parameters manager) that loads file encoders: only the members
// that FaultEncoder calls, and the plain file content that the host hands in. Not the real host.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Files
{
    public abstract class FileEncoder
    {
        public abstract bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData);

        public abstract void WriteInFile(IFileContent fileToEncode, byte[] fileData);
    }

    public interface IFileContent
    {
        IList<FileContentElement> GetContent();
    }

    public class FileContent : IFileContent
    {
        private readonly IList<FileContentElement> _content;

        public FileContent(IList<FileContentElement> content)
        {
            _content = content;
        }

        public IList<FileContentElement> GetContent()
        {
            return _content;
        }
    }

    public class FileContentElement
    {
        private readonly IAttribute _attribute;

        public FileContentElement(IAttribute attribute)
        {
            _attribute = attribute;
        }

        public IAttribute GetAttribute()
        {
            return _attribute;
        }
    }
}
