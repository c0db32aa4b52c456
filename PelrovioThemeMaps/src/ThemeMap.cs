using AxMapWinGIS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelrovio.ThemeMaps
{
    public class ThemeMap
    {
        public string Name { get; set; }
        public int LayerHandle { get; set; }

        public List<ThemeMapQuery> ThemeMapQueries { get; set; } = new List<ThemeMapQuery>();

        public List<int> RulesHandles { get; set; } = new List<int>();

        /// <summary>
        /// Тип тематической карты. В данном случае в разработке находятся только два типа
        /// In simple maps one rule contains one coloration.
        /// In complex maps one rule may have multiple colorations
        /// </summary>
        public enum ThemeMapType
        {
            /// <summary>
            /// In simple maps one rule contains one coloration.
            /// </summary>
            Simple,
            /// <summary>
            /// In complex maps one rule may have multiple colorations
            /// </summary>
            Complex
        }

        /// <summary>
        /// Тип тематической карты. В данном случае в разработке находятся только два типа.
        /// In simple maps one rule contains one coloration.
        /// In complex maps one rule may have multiple colorations
        /// </summary>
        public ThemeMapType Type
        {
            // Simple only when every query has the same set of fields as its neighbour and that
            // set has at most four fields; any change between neighbours makes it Complex. An
            // empty list is Simple.
            get
            {
                if (ThemeMapQueries.Count == 1 && ThemeMapQueries[0].Type != ThemeMapQuery.QueryType.Complex)
                    return ThemeMapType.Simple;

                for (int i = 1; i < ThemeMapQueries.Count; i++)
                {
                    // != compares field sets and Type only, not values or colours, so "[A]>5" and
                    // "[A]<2" count as equal here.
                    if (ThemeMapQueries[i] != ThemeMapQueries[i - 1])
                        return ThemeMapType.Complex;
                }

                return ThemeMapQueries.Count > 0 && ThemeMapQueries[0].Type == ThemeMapQuery.QueryType.Complex ? ThemeMapType.Complex : ThemeMapType.Simple;
            }
        }

        public class Group
        {
            public string Name { get; set; }
            public List<GroupValues> Values { get; set; } = new List<GroupValues>();
        }

        public class Groups : List<Group>
        {
            /// <summary>
            /// Тип тематической карты. В данном случае в разработке находятся только два типа.
            /// In simple maps one rule contains one coloration.
            /// In complex maps one rule may have multiple colorations
            /// </summary>
            public ThemeMapType GetThemeMapType()
            {
                if (ThemeMapQueries.Count == 1 && ThemeMapQueries[0].Type != ThemeMapQuery.QueryType.Complex)
                    return ThemeMapType.Simple;

                for (int i = 1; i < ThemeMapQueries.Count; i++)
                {
                    if (ThemeMapQueries[i] != ThemeMapQueries[i - 1])
                        return ThemeMapType.Complex;
                }

                return ThemeMapQueries.Count > 0 && ThemeMapQueries[0].Type == ThemeMapQuery.QueryType.Complex ? ThemeMapType.Complex : ThemeMapType.Simple;
            }


            public List<ThemeMapQuery> ThemeMapQueries { get; set; } = new List<ThemeMapQuery>();
            /// <summary>
            /// Builds one group per attribute field of each rule part, and merges parts of
            /// different rules whose condition text comes out identical.
            /// </summary>
            public Groups(AxMapWinGIS.AxMap map, ThemeMap themeMap)
            {
                var queries = themeMap.ThemeMapQueries;
                var shp = map.get_Shapefile(themeMap.LayerHandle);
                object s = null;
                int[] selectedShapes = null;
                // Tolerance 0 with INTERSECTION picks shapes touching the current extents. If the
                // call returns false, selectedShapes stays null and every rule is used with no view
                // filter, so every rule is added to ThemeMapQueries.
                if (shp.SelectShapes(map.Extents as MapWinGIS.Extents, 0, MapWinGIS.SelectMode.INTERSECTION, ref s))
                { 
                    selectedShapes = s as int[];
                }

                for (int i = 0; i < queries.Count; i++)
                {
                    if (selectedShapes != null )
                    {
                        // found stays true when no shape of the rule lies in view; such rules are
                        // skipped.
                        bool found = true;
                        for (int j = 0; j < queries[i].Shapes.Length; j++)
                        {
                            
                            if (selectedShapes.Contains(queries[i].Shapes[j]))
                            {
                                ThemeMapQueries.Add(queries[i]);
                                found = false;
                                break;
                            }
                        }
                        if (found)
                            continue;
                    }
                    else
                    {
                        ThemeMapQueries.Add(queries[i]);
                    }
                    var ruleParts = queries[i].SplitQuery;
                    // Each rule opens a fresh last entry in every existing group, so its text and
                    // colours never run into the previous rule's entry.
                    ForEach(gr => gr.Values.Add(new GroupValues()));
                    foreach (string rule in ruleParts)
                    {
                        // IndexOf finds the first occurrence, so a part repeated earlier in Query
                        // is located at that earlier position.
                        int startIndex = queries[i].Query.IndexOf(rule);
                        int endIndex = startIndex + rule.Length;
                        string groupName = string.Empty;
                        GroupValues values = new GroupValues();
                        #region Retrieving values
                        List<string> strcommandList = new List<string>();
                        foreach (var k in queries[i].CommandList)
                        {
                            // CommandList keys are start offsets into Query and values are token
                            // lengths; only tokens starting inside this part are taken.
                            if (k.Key >= startIndex && k.Key < endIndex)
                            {
                                strcommandList.Add(queries[i].Query.Substring(k.Key, k.Value));
                            }
                        }
                        for (int j = 0; j < strcommandList.Count; j++)
                        {
                            // Bracketed tokens lose their first and last character. Example: part
                            // "[A]>5" with tokens "[A]", ">", "5" gives group "A" and text ">5".
                            if (strcommandList[j].Contains("[") || strcommandList[j].Contains("]"))
                            {
                                // this is field name
                                groupName += strcommandList[j].Substring(1, strcommandList[j].Length - 2);
                            }
                            else if (ThemeMapQuery.Operators.Contains(strcommandList[j]))
                            {
                                // this is comparison operator
                                values.Text += strcommandList[j];
                            }
                            else if (!ThemeMapQuery.LogicOperators.Contains(strcommandList[j]) && !strcommandList[j].Contains("(") && !strcommandList[j].Contains(")"))
                            {
                                // this is some value
                                values.Text += strcommandList[j];
                            }
                            else
                            {
                                //and, or, xor, not
                                groupName += strcommandList[j];
                                // Logic words and brackets go into both, so a part with "(" or "
                                // НЕ " lands in a different group from the bare field.
                                values.Text += strcommandList[j];
                            }
                        }
                        #endregion

                        var group = Find(x => x.Name == groupName);
                        if (group == null)
                        {
                            group = new Group { Name = groupName };
                            Add(group);
                            // A group created here missed the per-rule ForEach, so it gets its own
                            // empty last entry.
                            group.Values.Add(new GroupValues());
                        }
                        var val = group.Values.Last();
                        // The first part starts with a space and later parts of the same group
                        // join with " И ", e.g. " >5" then " >5 И <9".
                        string groupValText = $"{group.Values.Last().Text}{(string.IsNullOrEmpty(val.Text) ? " " : " И ")}{values.Text}";
                        val.Text = groupValText;
                        // A border colour is added only together with a new fill colour, so the
                        // two lists stay index-aligned.
                        if (!val.FillColors.Contains(queries[i].FillColor))
                        {
                            val.FillColors.Add(queries[i].FillColor);
                            val.BorderColors.Add(queries[i].BorderColor);
                        }
                        // Find returns the first entry with this text; if that is an earlier
                        // entry, this rule's colours move to it and the last entry is dropped, so
                        // identical conditions share one legend line.
                        var valInL = group.Values.Find(v => v.Text == groupValText);
                        if (valInL != null && valInL != val)
                        {
                            valInL.FillColors.AddRange(val.FillColors);
                            valInL.BorderColors.AddRange(val.BorderColors);
                            group.Values.RemoveAt(group.Values.Count - 1);
                        }
                    }
                }
            }
        }
        public class GroupValues
        {
            public string Text { get; set; }
            /// <summary>
            /// The patterns hold no regex metacharacters, so every comparison sign is stripped;
            /// Regex.Replace throws if Text is still null.
            /// </summary>
            public void RemoveOperators()
            {
                Text = Regex.Replace(Text, ">=", "");
                Text = Regex.Replace(Text, "<=", "");
                Text = Regex.Replace(Text, "=", "");
                Text = Regex.Replace(Text, "<", "");
                Text = Regex.Replace(Text, ">", "");
            }
            public List<uint> FillColors { get; set; } = new List<uint>();
            public List<uint> BorderColors { get; set; } = new List<uint>();
        }
    }
}
