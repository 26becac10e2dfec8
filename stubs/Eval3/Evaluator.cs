// Stands in for the Eval3 expression evaluator (not served on NuGet) that Sanad.cs uses:
// Evaluator(eParserSyntax), Parse(string) giving an object whose value is the result.
// The arithmetic is handed to System.Data.DataTable.Compute, with whole numbers read as decimals, as amounts are
// (Compute would take them as 32-bit integers, and 180000000*25 would overflow).
using System.Data;
using System.Text.RegularExpressions;

namespace Eval3
{
    public enum eParserSyntax
    {
        Normal
    }

    public class opCode
    {
        public object value { get; internal set; }
    }

    public class Evaluator
    {
        private readonly DataTable table = new DataTable();

        public Evaluator(eParserSyntax Syntax)
        {
        }

        public opCode Parse(string str)
        {
            return new opCode { value = table.Compute(Regex.Replace(str, @"(?<![\d.])\d+(?![\d.])", "$0.0"), "") };
        }
    }
}
