// Part of the stand-in for the product's scan engines: one line of its bases,
// <MelnotecResult name><TAB><verdict name><TAB><text to find>.
using System;
using Enterprise.Common.Melnotec;

namespace Enterprise.ScanEngine
{
    public sealed class Signature
    {
        private Signature(MelnotecResult result, string verdictName, string text)
        {
            Result = result;
            VerdictName = verdictName;
            Text = text;
        }

        public MelnotecResult Result { get; }

        public string VerdictName { get; }

        public string Text { get; }

        // Returns null when the line is not a bases line.
        public static Signature Parse(string line)
        {
            string[] fields = line.Split('\t');
            if (fields.Length != 3 || !Enum.IsDefined(typeof(MelnotecResult), fields[0]) || fields[1].Length == 0 || fields[2].Length == 0)
            {
                return null;
            }
            return new Signature(Enum.Parse<MelnotecResult>(fields[0]), fields[1], fields[2]);
        }
    }
}
