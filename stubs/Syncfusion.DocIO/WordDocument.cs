// Stand-in for Syncfusion DocIO's WordDocument: a document of text paragraphs, in order.
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument
    {
        private readonly List<string> _paragraphs = new List<string>();

        public IReadOnlyList<string> Paragraphs => _paragraphs;

        public void AddParagraph(string text)
        {
            _paragraphs.Add(text ?? string.Empty);
        }
    }
}
