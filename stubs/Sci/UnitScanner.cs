// Stand-in for the IDE's Delphi code model builder (Borland.SCI.Impl.Delphi): a plain token scan of
// a unit's active source for its name, its classes and their methods. No grammar.
using System;
using System.Collections.Generic;
using System.IO;
using Borland.SCI;
using Borland.Studio.Delphi;

namespace Borland.SCI.Impl
{
    internal static class UnitScanner
    {
        /// <summary>A word or a symbol of the active source, where it stands.</summary>
        private class Token
        {
            internal SourceLine Line;
            internal int Column;
            internal string Text;

            internal int Offset { get { return Line.Offset + Column; } }

            internal bool Is(string word)
            {
                return string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsName
            {
                get { return char.IsLetter(Text[0]) || Text[0] == '_'; }
            }
        }

        private static readonly string[] methodWords = { "procedure", "function", "constructor", "destructor" };
        private static readonly string[] visibilityWords = { "private", "protected", "public", "published", "automated" };

        /// <summary>The unit's namespace (named by its unit, program, library or package line, else
        /// by its file) with the classes of its active source.</summary>
        internal static SciNamespace Scan(SciProject project, SciFile file, List<SourceLine> lines)
        {
            List<Token> tokens = Tokenize(lines);
            string name = Path.GetFileNameWithoutExtension(file.QualifiedName);
            if (tokens.Count > 1 && (tokens[0].Is("unit") || tokens[0].Is("program") || tokens[0].Is("library")
                || tokens[0].Is("package")) && tokens[1].IsName)
            {
                name = tokens[1].Text;
                for (int k = 2; k + 1 < tokens.Count && tokens[k].Is(".") && tokens[k + 1].IsName; k += 2)
                    name += "." + tokens[k + 1].Text;
            }
            SciNamespace unit = new SciNamespace
            {
                Project = project,
                ContainingFile = file,
                Name = name,
                QualifiedName = name,
                Positions = new SciPositions { StartOffset = 0, EndOffset = file.GetText().Length, StartLine = 1 }
            };
            for (int i = 0; i < tokens.Count; i++)
            {
                Token nameToken = ClassName(tokens, i);
                if (nameToken == null)
                    continue;
                bool hasBody;
                int body = SkipClassHeader(tokens, i + 1, out hasBody);
                if (body < 0)
                    continue;
                SciClass sciClass = new SciClass
                {
                    Project = project,
                    Name = nameToken.Text,
                    QualifiedName = unit.QualifiedName + "." + nameToken.Text
                };
                Place(sciClass, nameToken);
                i = hasBody ? ScanBody(tokens, body, sciClass) : body;
                unit.classes.Add(sciClass);
            }
            return unit;
        }

        /// <summary>The name of the type that the class word at i declares (TName = class), or
        /// null.</summary>
        private static Token ClassName(List<Token> tokens, int i)
        {
            if (!tokens[i].Is("class") || i < 2 || !tokens[i - 1].Is("="))
                return null;
            return tokens[i - 2].IsName ? tokens[i - 2] : null;
        }

        /// <summary>Skips `(TBase, IIntf)`, sealed and abstract after the class word; gives the first
        /// token of the body, or of the `;` that ends a class without one, or -1 for a metaclass
        /// (class of) or a forward declaration (class;).</summary>
        private static int SkipClassHeader(List<Token> tokens, int j, out bool hasBody)
        {
            hasBody = false;
            if (j >= tokens.Count || tokens[j].Is("of") || tokens[j].Is(";"))
                return -1;
            if (tokens[j].Is("("))
            {
                while (j < tokens.Count && !tokens[j].Is(")"))
                    j++;
                j++;
            }
            while (j < tokens.Count && (tokens[j].Is("sealed") || tokens[j].Is("abstract")))
                j++;
            if (j >= tokens.Count)
                return tokens.Count - 1;
            hasBody = !tokens[j].Is(";");
            return j;
        }

        /// <summary>Adds the methods declared directly in the class body that starts at body (nested
        /// records, classes and objects are skipped); gives the index of the body's end.</summary>
        private static int ScanBody(List<Token> tokens, int body, SciClass sciClass)
        {
            int depth = 1;
            for (int m = body; m < tokens.Count; m++)
            {
                Token t = tokens[m];
                bool declaresType = m > 0 && tokens[m - 1].Is("=");
                bool nestedBody;
                if (t.Is("end"))
                {
                    if (--depth == 0)
                        return m;
                }
                else if (t.Is("record") || (declaresType && t.Is("object")))
                    depth++;
                else if (declaresType && t.Is("class") && SkipClassHeader(tokens, m + 1, out nestedBody) >= 0 && nestedBody)
                    depth++;
                else if (depth == 1 && IsMethodStart(tokens, m, body) && m + 1 < tokens.Count && tokens[m + 1].IsName
                    && !(m + 2 < tokens.Count && tokens[m + 2].Is(".")))
                {
                    Token name = tokens[m + 1];
                    int end = m + 2;
                    int parens = 0;
                    while (end < tokens.Count && !(parens == 0 && tokens[end].Is(";")))
                    {
                        if (tokens[end].Is("("))
                            parens++;
                        else if (tokens[end].Is(")"))
                            parens--;
                        end++;
                    }
                    SciMember member = new SciMember
                    {
                        Project = sciClass.Project,
                        Name = name.Text,
                        QualifiedName = sciClass.QualifiedName + "." + name.Text
                    };
                    Place(member, name);
                    sciClass.members.Add(member);
                    m = end;
                }
            }
            return tokens.Count - 1;
        }

        /// <summary>Whether the method word at m begins a declaration of the class (not a procedural
        /// type of a field): first in the body, or after `;` or a visibility word, optionally with
        /// `class` before it.</summary>
        private static bool IsMethodStart(List<Token> tokens, int m, int body)
        {
            if (Array.FindIndex(methodWords, w => tokens[m].Is(w)) < 0)
                return false;
            int q = m - 1;
            if (q >= body && tokens[q].Is("class"))
                q--;
            return q < body || tokens[q].Is(";")
                || Array.FindIndex(visibilityWords, w => tokens[q].Is(w)) >= 0;
        }

        /// <summary>Sets the element's file and positions: the span of its name.</summary>
        private static void Place(SciElement element, Token name)
        {
            element.ContainingFile = name.Line.File;
            element.Positions = new SciPositions
            {
                StartOffset = name.Offset,
                EndOffset = name.Offset + name.Text.Length,
                StartLine = name.Line.Line
            };
        }

        /// <summary>Words (names, keywords, numbers) and one-character symbols.</summary>
        private static List<Token> Tokenize(List<SourceLine> lines)
        {
            List<Token> tokens = new List<Token>();
            foreach (SourceLine line in lines)
            {
                string s = line.Text;
                int k = 0;
                while (k < s.Length)
                {
                    if (char.IsWhiteSpace(s[k]))
                    {
                        k++;
                        continue;
                    }
                    int start = k;
                    if (char.IsLetterOrDigit(s[k]) || s[k] == '_')
                    {
                        k++;
                        while (k < s.Length && (char.IsLetterOrDigit(s[k]) || s[k] == '_'))
                            k++;
                    }
                    else
                        k++;
                    tokens.Add(new Token { Line = line, Column = start, Text = s.Substring(start, k - start) });
                }
            }
            return tokens;
        }
    }
}
