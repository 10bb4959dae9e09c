/*
 * Turns RTF text into plain text through a chain of string and regex replacements; text that does
 * not start with {\rtf is only trimmed.
 */
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services
{
    internal class RtfHelper : IRtfHelper
    {
        // Nur zur besseren Lesbarbeit aufgeteilt
        private const string RtfFontLineRegex = @"\{.*fcharset.*;\}"; // Zeilen beginnend mit {\f0 ... fcharset ... ;}
        private const string RtfAsteriscLineRegex = @"\{\\\*.*.\}"; // Zeilen beginnend mit {\*

        private const string
            RtfGeneralRegex =
                @"\{\*?\\[^{}]+}|[{}]|\\\n?[A-Za-z]+\n?(?:-?\d+)?[ ]?"; //https://stackoverflow.com/questions/6625753/convert-rtf-to-plain-text-within-net

        private const string RtfPictureRegex = @"\{\\pict[\s\S]+?\}\\par"; // {\pict...}\par

        public string ConvertRtfToPlainText(string rtf)
        {
            // Null or empty input comes back as is, so null stays null.
            if (string.IsNullOrEmpty(rtf)) return rtf;
            if (!rtf.TrimStart().StartsWith(@"{\rtf"))
            {
                return rtf.Trim();
            }

            // Embedded pictures are cut first, each up to the first following }\par, before \par
            // turns into a line break.
            rtf = Regex.Replace(rtf, RtfPictureRegex, "");
            // \pard has to be replaced before \par, otherwise it would leave a stray d after the
            // break.
            rtf = rtf.Replace(@"\pard", Environment.NewLine);
            rtf = rtf.Replace(@"\par", Environment.NewLine);

            // Backslashes, die keine Steuerzeichen, sondern Zeichen sind müssen zwischengespeichert werden, ansonsten werden sie überschrieben
            rtf = rtf.Replace(@"\\", @"$$$");

            // One combined pattern removes font-table entries, {\* groups, braces and control
            // words with their optional number and one trailing space; \' escapes survive because
            // the control-word part needs a letter after the backslash.
            rtf = Regex.Replace(rtf, RtfFontLineRegex + "|" + RtfAsteriscLineRegex + "|" + RtfGeneralRegex, "");

            // Only the listed \' escapes become characters; any other one stays in the result as
            // written.
            rtf = rtf.Replace(@"\'e4", "ä")
                .Replace(@"\'fc", "ü")
                .Replace(@"\'f6", "ö")
                .Replace(@"\'df", "ß")
                .Replace(@"\'c4", "Ä")
                .Replace(@"\'d6", "Ö")
                .Replace(@"\'dc", "Ü")
                .Replace(@"\'80", "€")
                .Replace(@"\'a7", "§")
                .Replace(@"\'b4", "´")
                .Replace(@"\'b0", "°")
                .Replace(@"\'b2", "²")
                .Replace(@"\'b3", "³")
                .Replace(@"\'b5", "µ");

            // Restores each escaped backslash as a single backslash, once all regex work is done.
            rtf = rtf.Replace(@"$$$", @"\");

            rtf = rtf.Replace(Environment.NewLine + " ", Environment.NewLine); // Problem: auch leere Zeilen mit Leerzeichen werden hiermit behandelt!
            // NUL characters are dropped before the final trim.
            rtf = rtf.Replace("\0", "");

            return rtf.Trim();
        }
    }
}
