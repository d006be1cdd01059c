// Stand-in for the Speech Platform SDK's Grammar (Microsoft.Speech): a named grammar read whole from a stream
// (an SRGS document); it is kept as text and not compiled.
using System;
using System.IO;

namespace Microsoft.Speech.Recognition
{
    public class Grammar
    {
        public Grammar(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            using (var reader = new StreamReader(stream))
            {
                Text = reader.ReadToEnd();
            }
        }

        public string Name { get; set; }

        public string Text { get; private set; }
    }
}
