// Stand-in for the IDE's Delphi symbol manager and compiler factory (Borland.Studio.Delphi): turns
// a unit file into its active source, with the file's defines and include path applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Borland.SCI;
using Borland.Studio.ToolsAPI;

namespace Borland.Studio.Delphi
{
    public interface IProjectParseManager { }

    /// <summary>Parses a project's units: reads each through the file service and keeps its
    /// active source, preprocessed as the compiler's options for that file say.</summary>
    public class DelphiProjectSymbolManager : IProjectParseManager
    {
        private readonly CompilerFactory factory;

        public DelphiProjectSymbolManager(IOTAProject project, CompilerFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>The active lines of the unit file and of the files it includes, in order;
        /// relative include folders resolve against projectFolder.</summary>
        internal List<SourceLine> ReadActiveSource(string fileName, string projectFolder, SourceFiles files,
            out SciFile file)
        {
            string options = Borland.Delphi.Compiler.CompilerGlobalsInstance.GetOptions(fileName);
            file = files.Open(fileName);
            return factory.CreatePreprocessor(options, projectFolder).Process(file, files);
        }
    }

    /// <summary>Makes the compiler parts that the symbol manager uses.</summary>
    public class CompilerFactory
    {
        /// <summary>A preprocessor set up from command-line options such as
        /// ` -$O- -DDEBUG;FOO -Uc:\lib -Iinc;"my inc"`: -D gives the defines, -I the include
        /// folders.</summary>
        internal DelphiPreprocessor CreatePreprocessor(string options, string projectFolder)
        {
            List<string> defines = new List<string>();
            List<string> includePath = new List<string>();
            foreach (string option in SplitList(options, ' '))
            {
                if (option.StartsWith("-D", StringComparison.Ordinal))
                    defines.AddRange(SplitList(option.Substring(2), ';'));
                else if (option.StartsWith("-I", StringComparison.Ordinal))
                {
                    foreach (string folder in SplitList(option.Substring(2), ';'))
                        includePath.Add(Path.Combine(projectFolder, folder));
                }
            }
            return new DelphiPreprocessor(defines, includePath);
        }

        /// <summary>Splits at the separator outside double quotes and drops the quotes and the
        /// empty items; a space separator also splits at any white space.</summary>
        private static List<string> SplitList(string s, char separator)
        {
            List<string> items = new List<string>();
            StringBuilder item = new StringBuilder();
            bool quoted = false;
            foreach (char c in s + separator)
            {
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && (c == separator || (separator == ' ' && char.IsWhiteSpace(c))))
                {
                    if (item.Length > 0)
                        items.Add(item.ToString());
                    item.Length = 0;
                }
                else
                    item.Append(c);
            }
            return items;
        }
    }

    /// <summary>The source files read so far, each once, through the IDE's file service.</summary>
    internal class SourceFiles
    {
        private readonly IOTAVirtualFileService service;
        private readonly Dictionary<string, SciFile> files = new Dictionary<string, SciFile>(StringComparer.OrdinalIgnoreCase);

        internal SourceFiles(IOTAVirtualFileService service)
        {
            this.service = service;
        }

        /// <summary>The file at that path, which must exist on disk.</summary>
        internal SciFile Open(string fullPath)
        {
            SciFile file;
            if (!files.TryGetValue(fullPath, out file))
            {
                file = new SciFile(fullPath, service.GetFileText(fullPath));
                files.Add(fullPath, file);
            }
            return file;
        }
    }

    /// <summary>An active part of one line of a file: Text starts at character Offset of File's
    /// text, on 1-based Line. Comments, strings, directives and inactive code are blanked.</summary>
    internal class SourceLine
    {
        internal SourceLine(SciFile file, int line, int offset, string text)
        {
            File = file;
            Line = line;
            Offset = offset;
            Text = text;
        }

        internal SciFile File { get; private set; }
        internal int Line { get; private set; }
        internal int Offset { get; private set; }
        internal string Text { get; private set; }
    }

    /// <summary>Keeps the active parts of a file: {$IFDEF}/{$IFNDEF}/{$ELSE}/{$ENDIF} against the
    /// defines, and splices {$I name}/{$INCLUDE name} files found beside the including file or on
    /// the include path.</summary>
    internal class DelphiPreprocessor
    {
        private readonly HashSet<string> defines;
        private readonly List<string> includePath;

        /// <summary>One open conditional: whether the code around it is active, whether one of its
        /// branches was taken, and whether the current branch is active.</summary>
        private class Conditional
        {
            internal bool Outer;
            internal bool Taken;
            internal bool Active;
        }

        internal DelphiPreprocessor(IEnumerable<string> defines, List<string> includePath)
        {
            this.defines = new HashSet<string>(defines, StringComparer.OrdinalIgnoreCase);
            this.includePath = includePath;
        }

        internal List<SourceLine> Process(SciFile file, SourceFiles files)
        {
            List<SourceLine> lines = new List<SourceLine>();
            Process(file, files, lines);
            return lines;
        }

        private void Process(SciFile file, SourceFiles files, List<SourceLine> output)
        {
            string text = file.GetText();
            char[] active = text.ToCharArray();
            List<Conditional> open = new List<Conditional>();
            // Each include's lines, by the offset just after its directive.
            List<KeyValuePair<int, List<SourceLine>>> includes = new List<KeyValuePair<int, List<SourceLine>>>();
            int n = text.Length;
            int i = 0;
            while (i < n)
            {
                char c = text[i];
                bool isActive = open.Count == 0 || open[open.Count - 1].Active;
                int end;
                if (c == '{' || (c == '(' && i + 1 < n && text[i + 1] == '*'))
                {
                    int bodyStart = i + (c == '{' ? 1 : 2);
                    int close = c == '{' ? text.IndexOf('}', bodyStart) : text.IndexOf("*)", bodyStart, StringComparison.Ordinal);
                    int bodyEnd = close < 0 ? n : close;
                    end = close < 0 ? n : close + (c == '{' ? 1 : 2);
                    if (bodyStart < bodyEnd && text[bodyStart] == '$')
                    {
                        List<SourceLine> included = Directive(text.Substring(bodyStart + 1, bodyEnd - bodyStart - 1),
                            file, files, open, isActive);
                        if (included != null)
                            includes.Add(new KeyValuePair<int, List<SourceLine>>(end, included));
                    }
                }
                else if (c == '/' && i + 1 < n && text[i + 1] == '/')
                    end = LineEnd(text, i);
                else if (c == '\'')
                {
                    int close = text.IndexOf('\'', i + 1, LineEnd(text, i) - i - 1);
                    end = close < 0 ? LineEnd(text, i) : close + 1;
                }
                else
                {
                    if (!isActive)
                        Blank(active, i, i + 1);
                    i++;
                    continue;
                }
                Blank(active, i, end);
                i = end;
            }
            Split(file, active, includes, output);
        }

        /// <summary>Applies one directive (the text after the '$'); gives the lines of an included
        /// file, or null.</summary>
        private List<SourceLine> Directive(string body, SciFile file, SourceFiles files,
            List<Conditional> open, bool isActive)
        {
            int k = 0;
            while (k < body.Length && char.IsLetter(body[k]))
                k++;
            string name = body.Substring(0, k).ToUpperInvariant();
            string argument = body.Substring(k).Trim();
            string symbol = argument.Split(' ', '\t', '\r', '\n')[0];
            Conditional top = open.Count == 0 ? null : open[open.Count - 1];
            switch (name)
            {
                case "IFDEF":
                case "IFNDEF":
                    bool holds = defines.Contains(symbol) == (name == "IFDEF");
                    open.Add(new Conditional { Outer = isActive, Taken = holds, Active = isActive && holds });
                    break;
                case "ELSE":
                    if (top != null)
                    {
                        top.Active = top.Outer && !top.Taken;
                        top.Taken = true;
                    }
                    break;
                case "ENDIF":
                    if (top != null)
                        open.RemoveAt(open.Count - 1);
                    break;
                case "I":
                case "INCLUDE":
                    if (isActive && argument.Length > 0 && argument[0] != '+' && argument[0] != '-')
                    {
                        string path = FindInclude(argument.Trim('\'', '"'), file.QualifiedName);
                        if (path != null)
                        {
                            List<SourceLine> lines = new List<SourceLine>();
                            Process(files.Open(path), files, lines);
                            return lines;
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>The full path of an include file found beside the including file or on the
        /// include path, or null.</summary>
        private string FindInclude(string name, string includingFile)
        {
            List<string> folders = new List<string>();
            folders.Add(Path.GetDirectoryName(includingFile));
            folders.AddRange(includePath);
            foreach (string folder in folders)
            {
                string path = Path.GetFullPath(Path.Combine(folder, name));
                if (File.Exists(path))
                    return path;
            }
            return null;
        }

        /// <summary>Cuts the blanked text into lines, with each include's lines right after its
        /// directive, leaving out the parts with nothing active.</summary>
        private static void Split(SciFile file, char[] active, List<KeyValuePair<int, List<SourceLine>>> includes,
            List<SourceLine> output)
        {
            int next = 0;
            int line = 1;
            int start = 0;
            while (start <= active.Length)
            {
                int end = start;
                while (end < active.Length && active[end] != '\r' && active[end] != '\n')
                    end++;
                int from = start;
                while (next < includes.Count && includes[next].Key <= end)
                {
                    AddPart(file, line, active, from, includes[next].Key, output);
                    output.AddRange(includes[next].Value);
                    from = includes[next].Key;
                    next++;
                }
                AddPart(file, line, active, from, end, output);
                if (end < active.Length && active[end] == '\r' && end + 1 < active.Length && active[end + 1] == '\n')
                    end++;
                start = end + 1;
                line++;
            }
        }

        private static void AddPart(SciFile file, int line, char[] active, int from, int to, List<SourceLine> output)
        {
            for (int k = from; k < to; k++)
            {
                if (!char.IsWhiteSpace(active[k]))
                {
                    output.Add(new SourceLine(file, line, from, new string(active, from, to - from)));
                    return;
                }
            }
        }

        private static int LineEnd(string text, int from)
        {
            int end = text.IndexOfAny(new[] { '\r', '\n' }, from);
            return end < 0 ? text.Length : end;
        }

        /// <summary>Turns the characters into spaces, keeping line breaks.</summary>
        private static void Blank(char[] chars, int from, int to)
        {
            for (int k = from; k < to; k++)
            {
                if (chars[k] != '\r' && chars[k] != '\n')
                    chars[k] = ' ';
            }
        }
    }
}
