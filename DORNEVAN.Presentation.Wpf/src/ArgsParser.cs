/*
 * Reads the command line once, in the constructor, into read-only flags and values. Keys must
 * match arguments exactly and case-sensitively. A key's value is the argument that follows it. The
 * manufacturing mode counts as valid only when a MAC value is present and the input file exists on
 * disk.
 */
using System;
using System.IO;

namespace DORNEVAN.Presentation.Wpf
{
    public class ArgsParser
    {
        private static readonly string GodModeArg = "+iddqd";

        /// <summary>
        /// Each key has a short and a long form; FindIndexOfArgKey tries them in this order.
        /// </summary>
        private static readonly string[] ManufactoryModArgsTest = new[] { "-t", "-test" };
        private static readonly string[] ManufactoryModArgsMac = new[] { "-m", "-mac" };
        private static readonly string[] ManufactoryModArgsInput = new[] { "-i", "-input" };

        public bool IsGodMode
        {
            get;
            private set;
        }

        public bool IsValidManufactoryMod
        {
            get;
            private set;
        }

        public bool IsTestMod
        {
            get;
            private set;
        }

        public string MacAddress
        {
            get;
            private set;
        }

        public string InputFile
        {
            get;
            private set;
        }

        public string LastErrorString
        {
            get;
            private set;
        }

        public ArgsParser(string[] args)
        {
            this.IsGodMode = this.IsGodModeEnabled(args);

            var macIsValid = this.ParseMacAddress(args);
            var inputIsValid = this.ParseInputFile(args);

            // Both parsers run before the combination, so when both fail, LastErrorString keeps
            // the input-file message. Example: {"-m","X"} gives a MAC of "X", input fails with
            // "Input file key not specified", and IsValidManufactoryMod is false.
            this.IsValidManufactoryMod = macIsValid && inputIsValid;
            this.IsTestMod = this.IsTestMode(args);
        }

        private bool IsGodModeEnabled(string[] args) => FindIndexOfArgKey(args, GodModeArg) > -1;

        private bool IsTestMode(string[] args) => FindIndexOfArgKey(args, ManufactoryModArgsTest) > -1;

        private bool ParseInputFile(string[] args)
        {
            var inputSubstringIndex = FindIndexOfArgKey(args, ManufactoryModArgsInput);
            // A key that is the last argument has no value and counts as missing.
            if (inputSubstringIndex == -1 || inputSubstringIndex + 1 >= args.Length)
            {
                this.LastErrorString = "Error: Input file key not specified";
                return false;
            }

            try
            {
                // A relative path is resolved against the current directory; if GetFullPath
                // throws, the path is reported as not valid.
                this.InputFile = Path.GetFullPath(args[inputSubstringIndex + 1]);
            }
            catch
            {
                this.LastErrorString = "Error: Input file is not valid";
                return false;
            }

            if (File.Exists(this.InputFile) == false)
            {
                this.LastErrorString = "Error: Input file not found";
                return false;
            }

            return true;
        }

        private bool ParseMacAddress(string[] args)
        {
            var macSubstringIndex = FindIndexOfArgKey(args, ManufactoryModArgsMac);
            if (macSubstringIndex == -1 || macSubstringIndex + 1 >= args.Length)
            {
                this.LastErrorString = "Error: MAC-address key not specified";
                return false;
            }

            // The next argument is taken without any format check, even if it is another key.
            this.MacAddress = args[macSubstringIndex + 1];

            return true;
        }

        /// <summary>
        /// Returns the first position of the first key in argKeys order that appears. Example: args
        /// {"-mac","a","-m","b"} with keys {"-m","-mac"} returns 2, because "-m" is tried first.
        /// </summary>
        private static int FindIndexOfArgKey(string[] args, string[] argKeys)
        {
            foreach (var arg in argKeys)
            {
                var i = Array.IndexOf(args, arg);
                if (i > -1)
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindIndexOfArgKey(string[] args, string argKey)
        {
            var i = Array.IndexOf(args, argKey);
            if (i > -1)
            {
                return i;
            }
            return -1;
        }
    }
}
