// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using HostStandIn;

namespace _3S.CoDeSys.Core.LanguageModel
{
    #region Contracts

    public interface ILanguageModelManager
    {
        event EventHandler<CompileEventArgs> BeforeCompile;

        /// <summary>
        /// One pre-compile context for each loaded library.
        /// </summary>
        IPreCompileContext[] LibraryContexts { get; }

        ISignature[] FindSignaturesByName(int projectHandle, Guid guid, string name);
        IScanner CreateScanner(string text, bool flag1, bool flag2, bool flag3, bool flag4);
        IConverterFromIEC GetConverterFromIEC();
        IConverterToIEC GetConverterToIEC(bool flag1, bool flag2, DisplayMode displayMode);
        void PutLanguageModel(ILanguageModelProvider2 provider, bool flag);
        void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid);
    }

    public interface ILanguageModelManager10 : ILanguageModelManager
    {
        event EventHandler AfterLazyLibraryLoad;
    }

    public interface ILanguageModelProvider
    {
    }

    public interface ILanguageModelProvider2 : ILanguageModelProvider
    {
    }

    public interface IPreCompileContext
    {
    }

    public interface ISignature
    {
    }

    public interface IScanner
    {
        string Input { get; set; }
    }

    public interface IConverterFromIEC
    {
        /// <summary>
        /// Throws FormatException for text that is no literal and OverflowException for a number
        /// out of range.
        /// </summary>
        void GetLiteralValue(string text, out object value, out TypeClass typeClass);
    }

    public interface IConverterToIEC
    {
    }

    public enum DisplayMode
    {
        Decimal
    }

    public enum TypeClass
    {
        Bool,
        Integer,
        Real,
        String
    }

    public class CompileEventArgs : EventArgs
    {
    }

    #endregion Contracts

    #region Stand-in classes

    internal class Library
    {
        internal Guid Guid { get; set; }
        internal IPreCompileContext Context { get; } = new PreCompileContext();
        internal List<Signature> Signatures { get; set; }
    }

    internal class PreCompileContext : IPreCompileContext
    {
    }

    internal class Signature : ISignature
    {
        internal string Name { get; set; }
    }

    internal class Scanner : IScanner
    {
        public string Input { get; set; }
    }

    internal class ConverterToIEC : IConverterToIEC
    {
    }

    internal class ConverterFromIEC : IConverterFromIEC
    {
        public void GetLiteralValue(string text, out object value, out TypeClass typeClass)
        {
            var literal = text.Trim();
            if (literal.Equals("TRUE", StringComparison.OrdinalIgnoreCase) ||
                literal.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                value = literal.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
                typeClass = TypeClass.Bool;
                return;
            }

            // Only single quotes mark a string here, and the text between them comes back
            // unchanged. IEC 61131-3 also defines double-quoted wide strings and $ escapes, which
            // this stub decodes in neither case; a double-quoted literal falls through to the
            // number parsing below and ends in a FormatException.
            if (literal.Length >= 2 && literal[0] == '\'' && literal[^1] == '\'')
            {
                value = literal[1..^1];
                typeClass = TypeClass.String;
                return;
            }

            var hash = literal.IndexOf('#');
            var digits = literal[(hash + 1)..].Replace("_", "");
            if (hash < 0 && literal.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
            {
                var real = double.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (double.IsInfinity(real)) { throw new OverflowException(); }

                value = real;
                typeClass = TypeClass.Real;
                return;
            }

            typeClass = TypeClass.Integer;
            if (hash < 0)
            {
                value = long.Parse(digits, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                return;
            }

            // Only the bases 2, 8 and 16 are read before '#'. Typed literals such as INT#5 and
            // duration literals such as T#5s, which IEC 61131-3 defines, give a FormatException in
            // this stub.
            var radix = literal[..hash] switch { "2" => 2, "8" => 8, "16" => 16, _ => throw new FormatException() };
            if (digits.Length == 0) { throw new FormatException(); }

            long number = 0;
            foreach (var digit in digits)
            {
                var digitValue = "0123456789ABCDEF".IndexOf(char.ToUpperInvariant(digit));
                if (digitValue < 0 || digitValue >= radix) { throw new FormatException(); }

                number = checked(number * radix + digitValue);
            }

            value = number;
        }
    }

    internal class LanguageModelManager : ILanguageModelManager10
    {
        internal readonly List<ILanguageModelProvider2> ActiveModels = new List<ILanguageModelProvider2>();

        public event EventHandler<CompileEventArgs> BeforeCompile;
        public event EventHandler AfterLazyLibraryLoad;

        public IPreCompileContext[] LibraryContexts =>
            OpenProjects.SelectMany(project => project.Libraries).Select(library => library.Context).ToArray();

        public ISignature[] FindSignaturesByName(int projectHandle, Guid guid, string name)
        {
            return ObjectManager.GetProject(projectHandle).Libraries.Where(library => library.Guid == guid)
                .SelectMany(library => library.Signatures).Where(signature => signature.Name == name)
                .ToArray<ISignature>();
        }

        public IScanner CreateScanner(string text, bool flag1, bool flag2, bool flag3, bool flag4)
        {
            return new Scanner { Input = text };
        }

        public IConverterFromIEC GetConverterFromIEC() => new ConverterFromIEC();

        public IConverterToIEC GetConverterToIEC(bool flag1, bool flag2, DisplayMode displayMode) => new ConverterToIEC();

        public void PutLanguageModel(ILanguageModelProvider2 provider, bool flag)
        {
            if (!ActiveModels.Contains(provider)) { ActiveModels.Add(provider); }
        }

        public void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid)
        {
            if (Host.ObjectMgr.Find(projectHandle, objectGuid)?.Payload is ILanguageModelProvider2 model)
            {
                ActiveModels.Remove(model);
            }
        }

        /// <summary>
        /// A compile rebuilds the language model: the active models are dropped, then the
        /// BeforeCompile handlers put theirs.
        /// </summary>
        internal void Compile()
        {
            ActiveModels.Clear();
            BeforeCompile?.Invoke(this, new CompileEventArgs());
        }

        internal void FinishLazyLibraryLoad(int projectHandle)
        {
            ObjectManager.GetProject(projectHandle).LazyLibraryLoadFinished = true;
            AfterLazyLibraryLoad?.Invoke(this, EventArgs.Empty);
        }

        private static IEnumerable<Project> OpenProjects => ((ProjectManager)Host.Engine.Projects).OpenProjects;
    }

    #endregion Stand-in classes
}
