/*
 * These xUnit tests load the shipped persona tables from 21 CSV files into one shared list and
 * build a Spread over it. They check two-persona (normal) and three-persona (triangle) fusion
 * results against known outcomes. They also check the reverse searches by running the forward
 * fusion again on every pair or trio returned. Reflection confirms that each name in Spread's
 * private recipe tables matches exactly one loaded row.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace PersonaQSpreadSim.Tests
{
    public class SpreadTests
    {
        // MainWindow.ReadCSV needs WPF to load, so its reading of the shipped data is repeated here.
        private static readonly List<Persona> List = Enumerable.Range(0, 21).SelectMany(i =>
        {
            // The loop index i is both the file name and the arcana value cast below, so files 0
            // to 20 map to arcana 0 to 20. A missing file throws during static initialisation and
            // fails every test.
            var reader = new CsvReader(new StreamReader(Path.Combine(AppContext.BaseDirectory, "data", $"{i}.csv")));
            // The first Read and then ReadHeader register the header row, so the named GetField
            // calls work on each data row that follows.
            reader.Read();
            reader.ReadHeader();
            var rows = new List<Persona>();
            while (reader.Read())
            {
                rows.Add(new Persona() { Arcana = (Arcana)i, Lv = reader.GetField<int>("Lv"), Name = reader.GetField<string>("名前"), HP = reader.GetField<int>("HP"), SP = reader.GetField<int>("SP"), Skill = reader.GetField<string>("スキル(習得Lv)"), Type = reader.GetField<string>("継承タイプ"), Comment = reader.GetField<string>("備考") });
            }
            return rows;
        }).ToList();

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own Spread over
        /// the same static list.
        /// </summary>
        private readonly Spread spread = new Spread(List);

        /// <summary>
        /// Single throws when a name is absent or appears twice, so a misspelt name fails loudly.
        /// </summary>
        private static Persona P(string name) => List.Single(p => p.Name == name);

        [Fact]
        public void StartLoadsEveryFileAndEveryRecipeName()
        {
            // Twenty-one distinct arcana values prove that every file added at least one row.
            Assert.Equal(21, List.Select(p => p.Arcana).Distinct().Count());
            foreach (var field in new[] { "excptionlistNormal", "excptionlistTriangle" })
            {
                // If a field is renamed, GetField returns null and the chained GetValue throws,
                // failing this test.
                var sets = (string[][])typeof(Spread).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spread);
                foreach (var name in sets.SelectMany(s => s))
                {
                    // Each recipe name must match exactly one row, or P would throw for it.
                    Assert.Single(List, p => p.Name == name);
                }
            }
        }

        [Fact]
        public void NormalSpreadFollowsTableLevelRuleAndRecipes()
        {
            // 愚者 × 女教皇 = 悪魔; target Lv (1 + 27) / 2 + 1 = 15: パズス 32 at or above, not リリム 8 below.
            Assert.Equal("パズス", spread.NormalSpread(P("オルフェウス"), P("サラスヴァティ")).Name);
            // 悪魔 × 悪魔: target Lv 63; strictly below it and not an input: パズス, not ベルゼブブ 84.
            Assert.Equal("パズス", spread.NormalSpread(P("ベリアル"), P("アスタロト")).Name);
            // Both argument orders give the same result for this recipe.
            Assert.Equal("アリス", spread.NormalSpread(P("ネビロス"), P("ベリアル")).Name);
            Assert.Equal("アリス", spread.NormalSpread(P("ベリアル"), P("ネビロス")).Name);
            // Fusing a persona with itself gives null.
            Assert.Null(spread.NormalSpread(P("リリム"), P("リリム")));
        }

        [Fact]
        public void SearchNormalListsPairsThatGiveTheTarget()
        {
            var target = P("パズス");
            var result = spread.SearchNormal(target);
            Assert.NotEmpty(result);
            // Assert.Same demands the very Persona instance from the list, not an equal copy.
            Assert.All(result, pair => Assert.Same(target, spread.NormalSpread(pair.A, pair.B)));
            // An equal arcana key finds the stored one in a hashed set.
            Assert.All(spread.SearchArcanaNormal(target), k => Assert.Contains(new PairArcana(k.A, k.B), new HashSet<PairArcana> { k }));

            var recipe = Assert.Single(spread.SearchNormal(P("アリス")));
            Assert.Equal(new[] { "ネビロス", "ベリアル" }, new[] { recipe.A.Name, recipe.B.Name });
            // No matching pair gives null rather than an empty result.
            Assert.Null(spread.SearchNormal(P("ノルン")));
        }

        [Fact]
        public void TriangleSpreadGivesTheSameResultInEveryOrder()
        {
            var recipe = new[] { P("ジャックフロスト"), P("ジャックランタン"), P("キングフロスト") };
            // スルト 68 (魔術師) is the row; オベロン (皇帝) × ピクシー (恋愛) = 運命 the column: 刑死者.
            var trio = new[] { P("オベロン"), P("スルト"), P("ピクシー") };
            // These six index arrays are every ordering of three items.
            foreach (var order in new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 1 }, new[] { 1, 0, 2 }, new[] { 1, 2, 0 }, new[] { 2, 0, 1 }, new[] { 2, 1, 0 } })
            {
                Assert.Equal("ジャアクフロスト", spread.TriangleSpread(recipe[order[0]], recipe[order[1]], recipe[order[2]]).Name);
                // Target Lv (15 + 68 + 2) / 3 + 5 = 33: アティス 67 is the only 刑死者 at or above it.
                Assert.Equal("アティス", spread.TriangleSpread(trio[order[0]], trio[order[1]], trio[order[2]]).Name);
            }
            // A trio that repeats a persona gives null.
            Assert.Null(spread.TriangleSpread(P("スルト"), P("ピクシー"), P("スルト")));
        }

        [Fact]
        public void SearchTriangleListsTriosThatGiveTheTarget()
        {
            var target = P("アティス");
            var result = spread.SearchTriangle(target);
            Assert.NotEmpty(result);
            Assert.All(result, trio => Assert.Same(target, spread.TriangleSpread(trio.A, trio.B, trio.C)));
            Assert.All(spread.SearchArcanaTriangle(target), k => Assert.Contains(new TrioArcana(k.A, k.B, k.C), new HashSet<TrioArcana> { k }));

            // Assert.Single also returns the one trio, whose members are checked in stored order.
            var recipe = Assert.Single(spread.SearchTriangle(P("ミカエル")));
            Assert.Equal(new[] { "ウリエル", "ラファエル", "ガブリエル" }, new[] { recipe.A.Name, recipe.B.Name, recipe.C.Name });
            Assert.Null(spread.SearchTriangle(P("アリス")));
        }
    }
}
