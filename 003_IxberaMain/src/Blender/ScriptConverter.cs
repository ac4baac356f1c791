using System;
using System.Collections.Generic;
using System.Text;

using Ixbera.Base;
using Ixbera.Main.Data;
using Ixbera.Main.Blender.Types;

using Function = Ixbera.Main.Blender.Utility.Function;

namespace Ixbera.Main.Blender
{
    /// <summary>
    /// Perform conversion for pyscript
    /// </summary>
    public class ScriptConverter
    {
        public ulong BaseAddress { get; }
        public ulong MaxAddress { get; }
        private string Label { get; }
        private string Script { get; }
        public Script Data { get; }

        /// <summary>
        /// Builds a text block with a doubly linked list of lines. The header is at BaseAddress,
        /// line i at BaseAddress+1+i, and the character data of line i at
        /// (BaseAddress+1+i)+lineCount. For example, with base 100 and 3 lines: lines at 101-103
        /// and data at 104-106.
        /// </summary>
        public ScriptConverter(ulong baseAddress, string label, string script)
        {
            // Set values
            this.BaseAddress = baseAddress;
            this.Label = label;
            this.Script = script;

            // Create head of datablock 
            Text headBlock = new Text(Label);

            // Create list to collect each python line in
            string[] python3Lines = this.Script.Split('\n');

            // Create lists to store file-blocks for every line of code
            List<FileData.FileBlock> linkedBlocks = new List<FileData.FileBlock>(python3Lines.Length);
            List<FileData.FileBlock> dataBlocks = new List<FileData.FileBlock>(python3Lines.Length);

            // Initialize links, and link/char-line-indices
            ulong previousIndex = 0u;
            // Addresses come one after another from BaseAddress + 1; the header keeps BaseAddress.
            ulong linkIndex = this.BaseAddress + 1;

            // Store each line in a file and add it to the datablock
            for (int i = 0; i < python3Lines.Length; i++)
            {
                string python3Line = python3Lines[i];

                // Create the line's aggregator
                TextLine textLine = new TextLine();

                // Create a line link for that line of code
                ulong lineLink = linkIndex + (ulong)python3Lines.Length;

                // Calculate length of the line
                textLine.Length = python3Line.Length;
                // The first line has Prev 0, and the last line keeps the default Next, since Next
                // is only set for earlier lines.
                textLine.Prev = previousIndex;
                textLine.Line = lineLink;

                // For each line except the last one, add a next link
                if (i < python3Lines.Length - 1)
                {
                    textLine.Next = linkIndex + 1;
                }

                // Update the character indices on the text-id-block
                headBlock.Curc = python3Line.Length;
                headBlock.Curl = linkIndex;
                headBlock.Selc = python3Line.Length;
                headBlock.Sell = linkIndex;

                // Non-ASCII characters become '?' in the encoded bytes.
                byte[] rawBytes = System.Text.Encoding.ASCII.GetBytes(python3Line);

                // Lines shorter than 4 bytes, including empty ones, are zero-padded to 4 bytes.
                if (rawBytes.Length < 4)
                {
                    byte[] rawExtendedBytes = new byte[4];
                    for (int j = 0; j < rawBytes.Length; j++)
                    {
                        rawExtendedBytes[j] = rawBytes[j];
                    }

                    rawBytes = rawExtendedBytes;
                }

                FileData.FileBlock dataBlock = FileData.FileBlock.CreateDettached("DATA", (uint)rawBytes.Length, lineLink, 0u, 1u, rawBytes);
                dataBlocks.Add(dataBlock);

                // Create a file block and append it to the end of the list
                FileData.FileBlock block = FileData.FileBlock.FromData(linkIndex, textLine);
                linkedBlocks.Add(block);

                // Update variables
                previousIndex = linkIndex;
                linkIndex++;
                // Ends up as the data address of the last line, the highest address used. For an
                // empty script it stays 0.
                MaxAddress = lineLink;
            }

            // Update links in text-id
            if (python3Lines.Length != 0)
            {
                headBlock.Lines.First = this.BaseAddress + 1;
                headBlock.Lines.Last = this.BaseAddress + (ulong)python3Lines.Length;
            }

            // Create head-block
            List<FileData.FileBlock> linkedChunks = new List<FileData.FileBlock>(2 * python3Lines.Length + 1);
            // This list of header, line and data blocks is built but never stored; Data keeps the
            // blocks in separate arrays.
            linkedChunks.Add(FileData.FileBlock.FromData(this.BaseAddress, headBlock));

            // Add linked-blocks
            linkedChunks.AddRange(linkedBlocks);

            // Append dataBlocks
            linkedChunks.AddRange(dataBlocks);

            // Create reference script
            this.Data = new Script(UniqueId.CreateFromPRNG())
            {
                TextBlock = FileData.FileBlock.FromData(BaseAddress, headBlock),
                TextLineBlocks = linkedBlocks.ToArray(),
                DataBlocks = dataBlocks.ToArray()
            };
        }
    }
}
