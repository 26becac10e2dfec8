// Stands in for the Eval3 expression evaluator (not served on NuGet) that Sanad.cs uses:
// Evaluator(eParserSyntax), Parse(string) giving an object whose value is the result.
// The arithmetic is handed to System.Data.DataTable.Compute.
using System.Data;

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
            return new opCode { value = table.Compute(str, "") };
        }
    }
}
