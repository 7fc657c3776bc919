/*
 * Decodes an 80- or 150-byte fault record into the attributes of a file's content elements,
 * reading mostly 16-bit big-endian values. CanWriteData accepts only those data sizes paired with
 * 40 or 75 elements. WriteInFile then walks four basic contexts, and, when more than 40 elements
 * exist, one extended context read by RetrieveExtendedContext. Element n always reads bytes 2n and
 * 2n+1, so element and byte positions stay in step throughout.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Attributes;

namespace FaultEncoder
{
    internal class FaultEncoder : FileEncoder
    {
        #region Constants

        /// <summary>
        /// Two bytes per parameter, so ten parameters take 20 bytes.
        /// </summary>
        private const int _BASIC_CONTEXT_SIZE = 20;
        private const int _BASIC_CONTEXT_NUMBER = 4;
        private const int _BASIC_CONTEXT_PARAMETERS_NUMBER = 10;

        /// <summary>
        /// Ten parameters decoded as a basic context plus 25 more, two bytes each, fill 70 bytes.
        /// </summary>
        private const int _EXTENDED_CONTEXT_SIZE = 70;
        private const int _EXTENDED_CONTEXT_NUMBER = 1;
        private const int _EXTENDED_CONTEXT_PARAMETERS_NUMBER = 35;

        /// <summary>
        /// 80 is the four basic contexts (4 × 20); 150 adds the 70-byte extended context.
        /// </summary>
        private const int _BASIC_FILE_SIZE = 80;
        private const int _EXTENDED_FILE_SIZE = 150;

        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns true only for non-null data of 80 or 150 bytes and a non-null file holding
        /// exactly 40 or 75 elements; any other combination gives false.
        /// </summary>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            bool canWriteData = false;

            if (fileData != null)
            {
                if (fileData.Length == _BASIC_FILE_SIZE || fileData.Length == _EXTENDED_FILE_SIZE)
                {
                    if (fileToWriteOn != null)
                    {
                        // 4 × 10 = 40 elements for a basic file; 40 + 35 = 75 for an extended one.
                        int basicContextEltNumber = _BASIC_CONTEXT_NUMBER * _BASIC_CONTEXT_PARAMETERS_NUMBER;
                        int extendedContextEltNumber = basicContextEltNumber + _EXTENDED_CONTEXT_PARAMETERS_NUMBER;

                        IList<FileContentElement> fileContent = fileToWriteOn.GetContent();
                        if (fileContent.Count == basicContextEltNumber || fileContent.Count == extendedContextEltNumber)
                        {
                            canWriteData = true;
                        }
                    }
                }
            }

            return canWriteData;
        }

        /// <summary>
        /// Nothing here checks for null or the element count, so callers are expected to pass
        /// inputs that CanWriteData has accepted.
        /// </summary>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData)
        {
            IList<FileContentElement> fileContent = fileToEncode.GetContent();

            if (fileData.Length == _BASIC_FILE_SIZE || fileData.Length == _EXTENDED_FILE_SIZE)
            {
                // Retrieve basic context
                int basicEltIndex = 0;
                int basicDataIndex = 0;
                for (int i = 0; i < _BASIC_CONTEXT_NUMBER; i++)
                {
                    // Context k covers elements 10k to 10k+9 and bytes 20k to 20k+19, e.g. k = 2
                    // gives elements 20 to 29 and bytes 40 to 59.
                    RetrieveBasicContext(fileContent, basicEltIndex, fileData, basicDataIndex);

                    basicEltIndex += _BASIC_CONTEXT_PARAMETERS_NUMBER;
                    basicDataIndex += _BASIC_CONTEXT_SIZE;
                }

                // Retrieve extended context
                if (fileContent.Count > _BASIC_CONTEXT_NUMBER * _BASIC_CONTEXT_PARAMETERS_NUMBER)
                {
                    // Starts at element 40 and byte 80, right after the basic contexts; the
                    // extended reader indexes up to element 74, so 75 elements must exist.
                    RetrieveExtendedContext(fileContent,
                                            _BASIC_CONTEXT_NUMBER * _BASIC_CONTEXT_PARAMETERS_NUMBER,
                                            fileData,
                                            _BASIC_CONTEXT_NUMBER * _BASIC_CONTEXT_SIZE);
                }
            }
        }

        #endregion

        #region Private methods

        private void RetrieveBasicContext(IList<FileContentElement> fileContent, int firstEltIndex, byte[] fileData, int firstDataIndex)
        {
            int currentContentEltIndex = 0;
            int currentDataIndex = 0;
            FileContentElement currentContentElt = null;
            IAttribute currentAttribute = null;
            ushort currentValue = 0;

            for (int i = 0; i < _BASIC_CONTEXT_PARAMETERS_NUMBER; i++)
            {
                // Build index for current file element and data
                currentContentEltIndex = firstEltIndex + i;
                // The byte offset follows from the element index alone, e.g. element 13 reads
                // bytes 26 and 27.
                currentDataIndex = 2 * currentContentEltIndex;

                // Retrieve file element and attribute
                currentContentElt = fileContent[currentContentEltIndex];
                if (currentContentElt != null)
                {
                    currentAttribute = currentContentElt.GetAttribute();

                    // Retrieve value from data
                    if (currentDataIndex + 1 <= fileData.Length)
                    {
                        // Retrieve on one byte for index 0
                        if (i == 0)
                        {
                            // The first parameter of each context takes only the second byte; the
                            // first byte of the context is not used.
                            currentValue = fileData[currentDataIndex + 1];
                        }
                        // Retrieve on two bytes for the others
                        else
                        {
                            // Big-endian: bytes 0x01 and 0x2C give 256 + 44 = 300.
                            currentValue = (ushort)((fileData[currentDataIndex] << 8) + fileData[currentDataIndex + 1]);
                        }
                    }
                    else
                    {
                        // Positions past the end of the data decode as zero, e.g. extended
                        // elements when only 80 bytes were given.
                        currentValue = 0;
                    }

                    // Write value in attribute
                    try
                    {
                        // An exception from ChangeFrom is discarded so the remaining parameters
                        // are still written; null elements are skipped the same way without
                        // shifting later indexes.
                        currentAttribute.ChangeFrom(this, currentValue);
                    }
                    catch (Exception) { }
                }
            }
        }

        private void RetrieveExtendedContext(IList<FileContentElement> fileContent, int firstEltIndex, byte[] fileData, int firstDataIndex)
        {
            FileContentElement currentContentElt = null;
            IAttribute currentAttribute = null;
            ushort currentValue = 0;

            // Retrieve basic context
            RetrieveBasicContext(fileContent, firstEltIndex, fileData, firstDataIndex);

            // Manage indexes for basic context
            firstEltIndex += _BASIC_CONTEXT_PARAMETERS_NUMBER;
            // Skip the ten parameters just decoded: the specific part starts at element 50, byte
            // 100.
            firstDataIndex += _BASIC_CONTEXT_SIZE;

            // Retrieve specific context
            int currentDataIndex = firstDataIndex;
            int currentContentEltIndex = firstEltIndex;
            // Bounded by the 150-byte extended size rather than the data length, this reads 25
            // elements (50 to 74) from bytes 100 to 149.
            while (currentDataIndex < _EXTENDED_FILE_SIZE)
            {
                //Retrieve file element and attribute
                currentContentElt = fileContent[currentContentEltIndex];
                if (currentContentElt != null)
                {
                    currentAttribute = currentContentElt.GetAttribute();

                    // Retrieve value from data
                    if (currentDataIndex + 1 <= fileData.Length)
                    {
                        currentValue = (ushort)((fileData[currentDataIndex] << 8) + fileData[currentDataIndex + 1]);
                    }
                    else
                    {
                        currentValue = 0;
                    }

                    // Write value in attribute
                    try
                    {
                        currentAttribute.ChangeFrom(this, currentValue);
                    }
                    catch (Exception) { }
                }

                // Increase indexes
                currentDataIndex += 2;
                currentContentEltIndex++;
            }
        }

        #endregion
    }
}
