/*
 * Loads the grammar file named after the language setting plus ".xml" from the etc\speech folder
 * next to the application root. On a match it replaces every grammar the recognizer had; when no
 * file matches it throws.
 */
using System;
using System.IO;
using Microsoft.Speech.Recognition;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.TouchPanelModule.Speech
{
    public class GrammarsOperation
    {
        /// <summary>
        /// This path is relative to ServiceManager.RootPath, so the leading "..\\" steps up one
        /// level from that root.
        /// </summary>
        const string SpeechResourceFolder = "..\\etc\\speech";

        public static void LoadGrammar(SpeechRecognitionEngine speechRecognizer, string language)
        {
            var rootfolder = ServiceManager.RootPath;
            var folder = Path.Combine(rootfolder, SpeechResourceFolder);

            var dataDirectory = new DirectoryInfo(folder);

            foreach (FileInfo f in dataDirectory.GetFiles())
            {
                // The match is exact and case-sensitive. For example, language "English" needs a
                // file named exactly "English.xml".
                if (f.Name == (language + ".xml"))
                {
                    speechRecognizer.UnloadAllGrammars();
                    var crlGrammar = new Grammar(new FileStream(f.FullName,FileMode.Open)){Name = "CommandGrammar"};

                    // The load runs asynchronously, so the grammar may not be active yet when this
                    // method returns.
                    speechRecognizer.LoadGrammarAsync(crlGrammar);
                    return;
                }
            }

            throw new Exception("There is no grammar for current language!");
        }
    }
}
