/*
 * Tests theme-map rules: how a ThemeMapQuery is written to and parsed from its text record, how
 * rules are classified and compared by their field names, and how ThemeMap.Groups builds legend
 * groups only from rules that colour shapes in the map's view. The Rule helper tokenises a query
 * into CommandList (offset to length) and IndexPropertyNameList (offset to field name), which
 * ToString, Type, equality and grouping then read.
 */
using System.Collections.Generic;
using System.Linq;
using MapWinGIS;
using Pelrovio.ThemeMaps;
using Xunit;

namespace Pelrovio.Tests
{
    public class ThemeMapTests
    {
        [Fact]
        public void RuleRecordRoundTrips()
        {
            var rule = Rule("[A]>5 И [A]<9", 255, 16711680);
            rule.DbQuery = "A > 5 AND A < 9";
            var text = rule.ToString();
            // Record layout: DbQuery, Query, tokens as offset-length, field names as offset-name,
            // border colour, fill colour, joined by '&' and ended by "//". Tokens of "[A]>5 И
            // [A]<9": 0-3 "[A]", 3-1 ">", 4-1 "5", 5-3 " И ", 8-3 "[A]", 11-1 "<", 12-1 "9".
            Assert.Equal("A > 5 AND A < 9&[A]>5 И [A]<9&0-3|3-1|4-1|5-3|8-3|11-1|12-1|&0-A|8-A|&16711680&255//", text);

            // Parse takes the record without its trailing "//".
            var back = ThemeMapQuery.Parse(text.Substring(0, text.Length - 2));
            Assert.Equal(rule.DbQuery, back.DbQuery);
            Assert.Equal(rule.Query, back.Query);
            Assert.Equal(255u, back.FillColor);
            Assert.Equal(16711680u, back.BorderColor);
            Assert.Equal(rule.CommandList, back.CommandList);
            Assert.Equal(rule.IndexPropertyNameList, back.IndexPropertyNameList);
            Assert.True(back.IsValid);
            Assert.False(back.IsEmpty);

            Assert.Null(ThemeMapQuery.Parse(string.Empty));
            Assert.False(new ThemeMapQuery { CommandList = new SortedDictionary<int, int>() }.IsValid);
            Assert.True(new ThemeMapQuery().IsEmpty);
        }

        [Fact]
        public void RuleKindsFollowTheirFields()
        {
            var five = Rule("[A]=1 И [B]=1 И [C]=1 И [D]=1 И [E]=1", 0, 0);
            // One field, even used twice, gives OneRule; two distinct fields give TwoRules; five
            // give Complex.
            Assert.Equal(ThemeMapQuery.QueryType.OneRule, Rule("[A]>5 И [A]<9", 0, 0).Type);
            Assert.Equal(ThemeMapQuery.QueryType.TwoRules, Rule("[A]>5 И [B]<9", 0, 0).Type);
            Assert.Equal(ThemeMapQuery.QueryType.Complex, five.Type);
            Assert.Equal(new[] { "[A]>5", "[B]<9" }, Rule("[A]>5 И [B]<9", 0, 0).SplitQuery);
            // A complex rule is not split and comes back whole.
            Assert.Equal(new[] { five.Query }, five.SplitQuery);

            // Equality compares only the set of field names; operators, values, colours and field
            // order are ignored.
            Assert.True(Rule("[A]>5", 1, 1) == Rule("[A]<2", 2, 2));
            Assert.True(Rule("[A]>5 И [B]<1", 1, 1) == Rule("[B]=3 И [A]=1", 2, 2));
            Assert.True(Rule("[A]>5", 1, 1) != Rule("[B]>5", 1, 1));
            Assert.False(Rule("[A]>5", 1, 1) == null);
            Assert.True(Rule("[A]>5", 1, 1).Equals(Rule("[A]=7", 1, 1)));

            var map = new ThemeMap { ThemeMapQueries = { Rule("[A]>5", 1, 1), Rule("[A]<2", 2, 2) } };
            // Two rules on the same single field form a Simple map; a rule on a second field makes
            // it Complex.
            Assert.Equal(ThemeMap.ThemeMapType.Simple, map.Type);
            map.ThemeMapQueries.Add(Rule("[B]=1", 3, 3));
            Assert.Equal(ThemeMap.ThemeMapType.Complex, map.Type);
            Assert.Equal(ThemeMap.ThemeMapType.Complex, new ThemeMap { ThemeMapQueries = { five } }.Type);
            Assert.Equal(ThemeMap.ThemeMapType.Simple, new ThemeMap().Type);
        }

        [Fact]
        public void LegendGroupsOfTheRulesInView()
        {
            var map = Maps.NewMap();
            // The third square lies outside the 0..1000 view. Rules three and four both colour it,
            // but only rule four also colours shape 0, which is in view.
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(10, 10, 10), Maps.Square(100, 100, 10), Maps.Square(5000, 5000, 10));
            var themeMap = new ThemeMap { LayerHandle = map.AddLayer(sf, "Выдела") };
            themeMap.ThemeMapQueries.Add(Rule("[A]>5 И [A]<9", 100, 1, 0));
            themeMap.ThemeMapQueries.Add(Rule("[A]>5 И [A]<9", 200, 2, 1));
            themeMap.ThemeMapQueries.Add(Rule("[B]=1", 300, 3, 2));
            themeMap.ThemeMapQueries.Add(Rule("[B]=2", 400, 4, 2, 0));

            var groups = new ThemeMap.Groups(map, themeMap);

            // Groups are per field name, in order of first appearance.
            Assert.Equal(new[] { "A", "B" }, groups.Select(g => g.Name));
            var a = groups[0].Values[0];
            // The field name is cut out of the query text, and the two rules with equal text merge
            // into one value carrying both colour pairs.
            Assert.Equal(" >5 И <9", a.Text);
            Assert.Equal(new uint[] { 100, 200 }, a.FillColors);
            Assert.Equal(new uint[] { 1, 2 }, a.BorderColors);
            Assert.Equal(" =2", groups[1].Values.Last().Text);
            Assert.Equal(new uint[] { 400 }, groups[1].Values.Last().FillColors);
            // The rule that colours only the out-of-view shape is left out, leaving three.
            Assert.Equal(3, groups.ThemeMapQueries.Count);
            Assert.Equal(ThemeMap.ThemeMapType.Complex, groups.GetThemeMapType());

            a.RemoveOperators();
            // Each operator is removed, including two-character ones, and the rest of the text is
            // kept.
            Assert.Equal(" 5 И 9", a.Text);
            var values = new ThemeMap.GroupValues { Text = ">=1 <=2 =3" };
            values.RemoveOperators();
            Assert.Equal("1 2 3", values.Text);
        }

        [Fact]
        public void WithNothingInViewEveryRuleCounts()
        {
            // This view contains no shape at all, and then every rule is used, whatever shapes it
            // colours.
            var map = Maps.NewMap(-100, -100, -50, -50);
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(10, 10, 10));
            var themeMap = new ThemeMap { LayerHandle = map.AddLayer(sf, "Выдела") };
            themeMap.ThemeMapQueries.Add(Rule("[A]>5", 100, 1, 0));

            var groups = new ThemeMap.Groups(map, themeMap);

            Assert.Equal(" >5", groups.Single().Values.Single().Text);
            themeMap.ThemeMapQueries.Add(Rule("[B]=1", 300, 3, 0));
            Assert.Equal(ThemeMap.ThemeMapType.Complex, new ThemeMap.Groups(map, themeMap).GetThemeMapType());

            // In view, but no rule colours a shape there: no groups and no rules.
            var inView = Maps.NewMap(0, 0, 30, 30);
            // Shape 7 does not exist, so the only shape in view is coloured by no rule.
            var elsewhere = new ThemeMap { LayerHandle = inView.AddLayer(sf, "Выдела"), ThemeMapQueries = { Rule("[A]>5", 100, 1, 7) } };
            groups = new ThemeMap.Groups(inView, elsewhere);
            Assert.Empty(groups);
            Assert.Equal(ThemeMap.ThemeMapType.Simple, groups.GetThemeMapType());
        }

        /// <summary>
        /// A rule as the program writes it: its tokens by offset and length, its field names by
        /// offset, its colours and the shapes it colours.
        /// </summary>
        private static ThemeMapQuery Rule(string query, uint fill, uint border, params int[] shapes)
        {
            var rule = new ThemeMapQuery
            {
                Query = query,
                FillColor = fill,
                BorderColor = border,
                Shapes = shapes,
                CommandList = new SortedDictionary<int, int>(),
                IndexPropertyNameList = new SortedDictionary<int, string>(),
            };
            int i = 0;
            while (i < query.Length)
            {
                // Token lengths: a bracketed field runs to its closing bracket; " И " is 3
                // characters; an operator is 1 character, or 2 if followed by '='; anything else
                // runs up to the next bracket, space or operator. Any other space gives a
                // zero-length token, so the next Add repeats the same offset and throws.
                int length = query[i] == '[' ? query.IndexOf(']', i) - i + 1
                    : query.Substring(i).StartsWith(" И ") ? 3
                    : "<>=".Contains(query[i]) ? (i + 1 < query.Length && query[i + 1] == '=' ? 2 : 1)
                    : query.Substring(i).TakeWhile(c => !"[ <>=".Contains(c)).Count();
                rule.CommandList.Add(i, length);
                if (query[i] == '[')
                {
                    // The field name is the bracketed token without its two brackets.
                    rule.IndexPropertyNameList.Add(i, query.Substring(i + 1, length - 2));
                }

                i += length;
            }

            return rule;
        }
    }
}
