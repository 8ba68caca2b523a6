// Part of the replacement of the Pelvevel server (stubs/PelvevelServer): evaluates the EQL that this
// project's code sends over the data file and answers in the XML shapes that its callers read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PelvevelServer
{
    public class EqlException : Exception
    {
        public EqlException(string message) : base(message) { }
    }

    public class Eql
    {
        private readonly PelvevelData data;
        private readonly List<string> tokens = new List<string>();
        private int position;
        private string source;

        public Eql(PelvevelData data, string query)
        {
            this.data = data;
            if (query.Contains('\uFFFD'))
            {
                throw new EqlException("Query is not UTF-8 encoded");
            }
            int end = 0;
            foreach (Match m in Regex.Matches(query, @"\G\s*('(?:[^']|'')*'|\$[^$]*\$|-?\d+(?:\.\d+)?|[A-Za-z_#][\w.#]*|<=|>=|!=|<>|[=<>(),*])"))
            {
                tokens.Add(m.Groups[1].Value);
                end = m.Index + m.Length;
            }
            if (query.Substring(end).Trim().Length > 0)
            {
                throw new EqlException("Cannot parse query at: " + query.Substring(end));
            }
        }

        private string Peek(int ahead = 0)
        {
            return position + ahead < tokens.Count ? tokens[position + ahead] : null;
        }

        private bool Accept(string keyword)
        {
            if (Peek() != null && string.Equals(Peek(), keyword, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }
            return false;
        }

        private void Expect(string keyword)
        {
            if (!Accept(keyword)) throw new EqlException("Expected '" + keyword + "' at '" + Peek() + "'");
        }

        private string Next()
        {
            if (Peek() == null) throw new EqlException("Unexpected end of query");
            return tokens[position++];
        }

        /// <summary>Evaluates the query; attributeCodes limits the attributes of 'select entity'.</summary>
        public string Evaluate(string attributeCodes)
        {
            Expect("select");
            bool distinct = Accept("distinct");
            List<string> columns = new List<string>();
            do { columns.Add(Next()); } while (Accept(","));
            Expect("from");
            source = Next().ToLowerInvariant();
            IEnumerable<XElement> records;
            switch (source)
            {
                case "entity": records = data.Entities; break;
                case "template": records = data.Templates; break;
                case "folder": records = data.Folders; break;
                default: throw new EqlException("Unknown source: " + source);
            }
            Func<XElement, bool> where = r => true;
            if (Accept("where")) where = ParseOr();
            List<Tuple<string, bool>> order = new List<Tuple<string, bool>>();
            if (Accept("order"))
            {
                Expect("by");
                do
                {
                    string path = Next();
                    bool descending = Accept("desc");
                    if (!descending) Accept("asc");
                    order.Add(Tuple.Create(path, descending));
                } while (Accept(","));
            }
            if (Peek() != null) throw new EqlException("Unexpected '" + Peek() + "'");

            List<XElement> found = records.Where(where).ToList();
            IOrderedEnumerable<XElement> sorted = null;
            foreach (var key in order)
            {
                Func<XElement, string> selector = r => Values(r, key.Item1).FirstOrDefault() ?? "";
                IComparer<string> comparer = Comparer<string>.Create(Compare);
                sorted = sorted == null
                    ? (key.Item2 ? found.OrderByDescending(selector, comparer) : found.OrderBy(selector, comparer))
                    : (key.Item2 ? sorted.ThenByDescending(selector, comparer) : sorted.ThenBy(selector, comparer));
            }
            if (sorted != null) found = sorted.ToList();

            XElement result = new XElement("result");
            if (columns.Count == 1 && columns[0].Equals(source, StringComparison.OrdinalIgnoreCase) && source != "folder")
            {
                HashSet<string> codes = string.IsNullOrEmpty(attributeCodes) ? null : new HashSet<string>(attributeCodes.Split(','));
                foreach (XElement record in found)
                {
                    result.Add(source == "template" ? data.TemplateXml(record) : data.EntityXml(record, codes));
                }
            }
            else
            {
                HashSet<string> seen = new HashSet<string>();
                foreach (XElement record in found)
                {
                    IEnumerable<List<string>> rows = new[] { new List<string>() };
                    foreach (string column in columns)
                    {
                        List<string> values = Values(record, column);
                        if (values.Count == 0) values.Add("");
                        rows = rows.SelectMany(row => values.Select(v => new List<string>(row) { v })).ToList();
                    }
                    foreach (List<string> row in rows)
                    {
                        if (distinct && !seen.Add(string.Join("\u0001", row))) continue;
                        if (row.Count == 1) result.Add(new XElement("string", row[0]));
                        else result.Add(new XElement("row", row.Select(v => new XElement("string", v))));
                    }
                }
            }
            return result.HasElements ? result.ToString(SaveOptions.DisableFormatting) : "<result/>";
        }

        private Func<XElement, bool> ParseOr()
        {
            Func<XElement, bool> left = ParseAnd();
            while (Accept("or"))
            {
                Func<XElement, bool> l = left, right = ParseAnd();
                left = r => l(r) || right(r);
            }
            return left;
        }

        private Func<XElement, bool> ParseAnd()
        {
            Func<XElement, bool> left = ParseNot();
            while (Accept("and"))
            {
                Func<XElement, bool> l = left, right = ParseNot();
                left = r => l(r) && right(r);
            }
            return left;
        }

        private Func<XElement, bool> ParseNot()
        {
            if (Accept("not"))
            {
                Func<XElement, bool> inner = ParseNot();
                return r => !inner(r);
            }
            if (Accept("("))
            {
                Func<XElement, bool> inner = ParseOr();
                Expect(")");
                return inner;
            }
            Func<XElement, List<string>> left = ParseOperand();
            if (Accept("is"))
            {
                bool not = Accept("not");
                Expect("null");
                return r => left(r).All(string.IsNullOrEmpty) != not;
            }
            bool notLike = Accept("not");
            if (notLike || Accept("like"))
            {
                if (notLike) Expect("like");
                Func<XElement, List<string>> pattern = ParseOperand();
                return r =>
                {
                    Regex like = new Regex("^" + Regex.Escape(pattern(r).FirstOrDefault() ?? "").Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return left(r).Any(v => like.IsMatch(v)) != notLike;
                };
            }
            string op = Next();
            if (!new[] { "=", "!=", "<>", "<", "<=", ">", ">=" }.Contains(op)) throw new EqlException("Unknown operator: " + op);
            Func<XElement, List<string>> right = ParseOperand();
            return r =>
            {
                List<string> rightValues = right(r);
                return left(r).Any(a => rightValues.Any(b =>
                {
                    int c = Compare(a, b);
                    switch (op)
                    {
                        case "=": return c == 0;
                        case "<": return c < 0;
                        case "<=": return c <= 0;
                        case ">": return c > 0;
                        case ">=": return c >= 0;
                        default: return c != 0;
                    }
                }));
            };
        }

        private Func<XElement, List<string>> ParseOperand()
        {
            string token = Next();
            if (token.StartsWith("'"))
            {
                string text = token.Substring(1, token.Length - 2).Replace("''", "'");
                return r => new List<string> { text };
            }
            if (char.IsDigit(token[0]) || token[0] == '-')
            {
                return r => new List<string> { token };
            }
            Values(null, token);
            return r => Values(r, token);
        }

        private static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The values of a path on a record; with no record it only checks that the path is known.</summary>
        private List<string> Values(XElement record, string path)
        {
            string p = path.ToLowerInvariant();
            if (p.StartsWith("$") && p.EndsWith("$") && source == "entity")
            {
                return record == null ? null : data.DisplayValues(record, path.Substring(1, path.Length - 2));
            }
            Func<XElement, IEnumerable<string>> value;
            switch (source + ":" + p)
            {
                case "entity:entity.id": case "template:template.id": case "folder:folder.id": value = r => new[] { (string)r.Attribute("id") }; break;
                case "entity:entity.name": case "template:template.name": case "folder:folder.name": value = r => new[] { (string)r.Attribute("name") }; break;
                case "entity:entity.template.id": value = r => new[] { (string)r.Attribute("template") }; break;
                case "entity:entity.template.code": value = r => new[] { (string)data.Template((string)r.Attribute("template"))?.Attribute("code") }; break;
                case "entity:entity.folder.id": value = r => new[] { (string)r.Attribute("folder") }; break;
                case "entity:entity.hidden": value = r => new[] { PelvevelData.Flag(r, "hidden") ? "1" : "0" }; break;
                case "entity:entity.deleted": value = r => new[] { PelvevelData.Flag(r, "deleted") ? "1" : "0" }; break;
                case "template:template.code": case "folder:folder.code": value = r => new[] { (string)r.Attribute("code") }; break;
                case "template:template.systemcode": value = r => new[] { (string)r.Attribute("systemCode") }; break;
                case "folder:folder.idcode": value = r => new[] { (string)r.Attribute("idCode") }; break;
                case "folder:folder.parentid": value = r => new[] { (string)r.Attribute("parent") }; break;
                case "folder:folder.parenttype": value = r => new string[0]; break;
                case "folder:folder.allowedtemplates.id": value = r => ((string)r.Attribute("templates") ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries); break;
                default: throw new EqlException("Unknown path: " + path);
            }
            return record == null ? null : value(record).Where(v => v != null).ToList();
        }
    }
}
