/*
 * Holds one theme-map rule: a display query, a database query, fill and border colors, the
 * matching shape indexes and token tables. ToString and Parse carry it to and from an
 * '&'-separated text form. The query is split on " И " into parts whose bracketed field names form
 * UniqFields, which drives QueryType, the SplitQuery cutoff and equality. Two queries are equal
 * when they reference the same set of fields, whatever their values or colors, and ThemeMap uses
 * this to tell Simple maps from Complex ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelrovio.ThemeMaps
{
    public class ThemeMapQuery
    {
        public string DbQuery;
        public string Query;
        public uint FillColor = 0;
        public uint BorderColor = 0;
        public int[] Shapes;
        public SortedDictionary<int, string> IndexPropertyNameList { get; set; }
        /// <summary>
        /// Keys are start offsets into Query and values are token lengths; Groups cuts tokens with
        /// Query.Substring(key, value) and keeps those whose offset falls inside a SplitQuery part.
        /// </summary>
        public SortedDictionary<int, int> CommandList { get; set; }
        public bool IsValid
        {
            get
            {
                return CommandList != null && CommandList.Any() && IndexPropertyNameList != null && IndexPropertyNameList.Any();
            }
        }
        public override string ToString()
        {
            string cl = string.Empty;
            string ipnl = string.Empty;
            foreach (var command in CommandList)
            {
                cl += $"{command.Key}-{command.Value}|";
            }
            foreach (var property in IndexPropertyNameList)
            {
                ipnl += $"{property.Key}-{property.Value}|";
            }
            // Fields go in the order DbQuery, Query, commands, properties, BorderColor, FillColor,
            // and Parse reads them back by these positions. Pairs are written as key-value|, so
            // offsets {0:3, 4:1} give "0-3|4-1|".
            return $"{DbQuery}&{Query}&{cl}&{ipnl}&{BorderColor}&{FillColor}//";
        }
        public bool IsEmpty => string.IsNullOrEmpty(Query);
        public static ThemeMapQuery Parse(string query)
        {
            ThemeMapQuery tmq = null;
            // An empty string gives null rather than an instance; otherwise at least six '&'
            // fields and numeric color fields are needed, or indexing or uint.Parse throws.
            if(query != string.Empty)
            {
                tmq = new ThemeMapQuery();

                string[] razdel = query.Split('&');
                tmq.DbQuery = razdel[0];
                tmq.Query = razdel[1];
                #region Colors
                tmq.BorderColor = uint.Parse(razdel[4]);
                tmq.FillColor = uint.Parse(razdel[5]);
                #endregion
                #region Command List Parsing
                var arr = razdel[2].Split('|');
                tmq.CommandList = new SortedDictionary<int, int>();
                foreach (var q in arr)
                {
                    // Skips the empty piece left after the trailing '|' that ToString writes.
                    if (!string.IsNullOrEmpty(q))
                    {
                        var rq = q.Split('-');
                        tmq.CommandList.Add(int.Parse(rq[0]), int.Parse(rq[1]));
                    }
                }
                #endregion
                #region IndexPropertyNameListParsing
                var properties = razdel[3].Split('|');
                tmq.IndexPropertyNameList = new SortedDictionary<int, string>();
                foreach (var property in properties)
                {
                    if (!string.IsNullOrEmpty(property))
                    {
                        var pair = property.Split('-');
                        tmq.IndexPropertyNameList.Add(int.Parse(pair[0]), pair[1]);
                    }
                }
                #endregion
            }
            return tmq;
        }
        /// <summary>
        /// Groups matches these against whole tokens, so the surrounding spaces are part of each
        /// operator.
        /// </summary>
        public static string[] LogicOperators = new string[] { " И ", " ИЛИ ", " НЕ "};
        public static string[] Operators = new string[] { "<=", ">=", "=", "<", ">"};
        public string[] SplitQuery
        {
            get
            {
                string[] parts = Regex.Split(Query, " И ");
                // With more than four distinct fields the query stays whole, so Groups treats it
                // as one part instead of one part per field.
                if (UniqFields.Count > 4)
                    return new string[] { Query };
                return parts;
            }
        }
        private HashSet<string> UniqFields
        {
            get
            {
                HashSet<string> uniqFields = new HashSet<string>();
                string[] parts = Regex.Split(Query, " И ");
                foreach (var fl in parts)
                {
                    // Takes the text after '[' through the next ']', closing bracket included: the
                    // part "[Area]>5" yields "Area]".
                    uniqFields.Add(fl.Substring(fl.IndexOf("[") + 1, fl.IndexOf("]") - fl.IndexOf("[")));
                }
                return uniqFields;
            }
        }
        public enum QueryType
        {
            OneRule,
            TwoRules,
            ThreeRules,
            FourRules,
            Complex
        }
        public QueryType Type
        {
            get
            {

                // Regex.Split always returns at least one part, so only five or more distinct
                // fields reach Complex.
                switch (UniqFields.Count)
                {
                    case 1:
                        return QueryType.OneRule;
                    case 2:
                        return QueryType.TwoRules;
                    case 3:
                        return QueryType.ThreeRules;
                    case 4:
                        return QueryType.FourRules;
                    default:
                        return QueryType.Complex;
                }
            }
        }



        public static bool operator ==(ThemeMapQuery a, ThemeMapQuery b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a is null || b is null)
                return false;

            // The Type check is a quick reject; the set comparison below decides, and it looks
            // only at fields, not at operators, values or colors.
            if (a.Type != b.Type)
                return false;

            foreach (var uf in a.UniqFields)
            {
                if (!b.UniqFields.Contains(uf))
                    return false;
            }
            foreach (var vf in b.UniqFields)
            {
                if (!a.UniqFields.Contains(vf))
                    return false;
            }

            return true;
        }
        public static bool operator !=(ThemeMapQuery a, ThemeMapQuery b) => !(a == b);

        protected bool Equals(ThemeMapQuery other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // A non-query obj becomes null and so compares unequal.
            return this == obj as ThemeMapQuery;
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with field-set equality, which has no stored key;
            // every instance shares one bucket in hash collections.
            return 0;
        }
    }
}
