/*
 * Simulates persona fusion over one persona list. Forward fusion of two or three personas reads a
 * result arcana from lookup tables, then picks the persona of that arcana nearest a target level.
 * Reverse searches list the ingredient combinations that produce a given persona. Named recipes
 * are checked before the tables in both directions. SearchNormal and SearchTriangle first derive
 * candidate arcana combinations with SearchArcanaNormal and SearchArcanaTriangle, then run every
 * persona combination of those arcana through NormalSpread or TriangleSpread, keeping those whose
 * result is the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PersonaQSpreadSim.Properties;

namespace PersonaQSpreadSim
{
    public class Spread
    {
        /// <summary>
        /// Every result persona, recipe name lookup and candidate scan reads this list, and ties
        /// between equally near candidates go to the earlier entry.
        /// </summary>
        private List<Persona> PersonaList;

        /// <summary>
        /// Two-way table: the row is one ingredient's arcana ordinal, the column the other's, and
        /// the cell is the result arcana ordinal, with -1 for no result; NormalSpread reads
        /// NormalMatrix[3][4] for 女帝 with 皇帝 and casts its 8 to 正義. Scans use row 0's length for
        /// every row, so all rows must keep 21 entries.
        /// </summary>
        private readonly int[][] NormalMatrix = {
         new[]{ 0, 3, 15, 1, 14, 8, 13, 5, 11, 2, 6, 8, 1, 7, 13, 11, 12, 6, 4, 9, 17},    //愚者
         new[]{ 3, 1, 7, 8, 12, 2, 10, 2, 4, 15, 8, 5, 9, 12, 17, 7, 14, 13, 4, 17, 3},    //魔術師
         new[]{ 15, 7, 2, 14, 3, 17, 4, 5, 13, 11, 1, 8, 6, 11, 17, 6, 10, 1, 12, 7, 9},    //女教皇
         new[]{ 1, 8, 14, 3, 8, 1, 14, 13, 17, 11, 9, 7, 15, 6, 2, 2, 4, 5, 2, 7, 10 },    //女帝
         new[]{ 14, 12, 3, 8, 4, 9, 10, 11, 2, 5, 17, 17, 11, 5, 15, 8, 6, 9, 14, 1, 7 },  //皇帝
         new[]{ 8, 2, 17, 1, 9, 5, 11, 17, 12, 6, 11, 7, 10, 3, 7, 4, 15, 6, 9, 12, 14 }, //法王
         new[]{ 13, 10, 4, 14, 10, 11, 6, 15, 3, 7, 8, 1, 13, 4, 12, 3, 7, 5, 1, 17, 12}, //恋愛
         new[]{ 5, 2, 5, 13, 11, 17, 15, 7, 1, 17, 2, 6, 10, 14, 11, 1, 3, 4, 8, 6, -1},  //戦車
         new[]{ 11, 4, 13, 17, 2, 12, 3, 1, 8, 10, 2, 4, 6, 9, 6, 5, 10, 14, 3, 15, -1},  //正義
         new[]{ 2, 15, 11, 11, 5, 6, 7, 17, 10, 9, 7, 2, 13, 10, 2, 12, 4, 8, 5, 13, 1 }, //隠者
         new[]{ 6, 8, 1, 9, 17, 11, 8, 2, 2, 7, 10, 14, 4, 17, 3, 12, 14, 15, 6, 12, 15}, //運命
         new[]{ 8, 5, 8, 7, 17, 7, 1, 6, 4, 2, 14, 11, 17, 15, 10, 2, 9, 3, 5, 3, -1},    //剛毅
         new[]{ 1, 9, 6, 15, 11, 10, 13, 10, 6, 13, 4, 17, 12, 8, 13, 14, 5, 10, 11, 5, 2 },//刑死者
         new[]{ 7, 12, 11, 6, 5, 3, 4, 14, 9, 10, 17, 15, 8, 13, 4, 9, 2, 7, 15, 8, -1 },  //死神
         new[]{ 13, 17, 17, 2, 15, 7, 12, 11, 6, 2, 3, 10, 13, 4, 14, 4, 11, 5, 7, 1, 13},  //節制
         new[]{ 11, 7, 6, 2, 8, 4, 3, 1, 5, 12, 12, 2, 14, 9, 4, 15, 13, 11, 17, 10, 6 },   //悪魔
         new[]{ 12, 14, 10, 4, 6, 15, 7, 3, 10, 4, 14, 9, 5, 2, 11, 13, 16, 12, 1, 9, 5 }, //塔
         new[]{ 6, 13, 1, 5, 9, 6, 5, 4, 14, 8, 15, 3, 10, 7, 5, 11, 12, 17, 10, 3, 11},   //星
         new[]{ 4, 4, 12, 2, 14, 9, 1, 8, 3, 5, 6, 5, 11, 15, 7, 17, 1, 10, 18, 3, 8 },   //月
         new[]{ 9, 17, 7, 7, 1, 12, 17, 6, 15, 13, 12, 3, 5, 8, 1, 10, 9, 3, 3, 19, 4 },  //太陽
         new[]{ 17, 3, 9, 10, 7, 14, 12, -1, -1, 1, 15, -1, 2, -1, 13, 6, 5, 11, 8, 4, 20 }//審判
        };

        /// <summary>
        /// Three-way table: the row is the arcana of the highest-level ingredient, the column the
        /// arcana from two-way fusing the other two, and the cell is the final arcana ordinal or -1
        /// for none.
        /// </summary>
        private readonly int[][] TriangleMatrix = {
         new[]{ 0, 7, 19, 1, 17, 20, 4, 19, 9, 6, 4, 8, 15, 14, 12, 18, 20, 11, 10, 16, 18}, //愚者
         new[]{ 1, 1, 8, 9, 18, 10, 7, 20, 0, 11, 12, 19, 9, 4, 16, 3, 14, 0, 6, 13, 4 },   //魔術師
         new[]{ 2, 8, 2, 8, 3, 13, 0, 19, 1, 16, 5, 10, 13, 6, 17, 4, 12, 18, 15, 0, 11 },  //女教皇
         new[]{ 3, 9, 8, 3, 12, 16, 14, 2, 18, 20, 11, 5, 17, 10, 15, 16, 7, 19, 2, 8, 0 }, //女帝
         new[]{ 4, 18, 3, 12, 4, 6, 15, 9, 3, 7, 19, 7, 10, 5, 8, 0, 9, 14, 16, 18, 19 },   //皇帝
         new[]{ 5, 10, 13, 16, 6, 5, 18, 12, 19, 17, 11, 1, 16, 7, 2, 17, 15, 10, 11, 9, 14 }, //法王
         new[]{ 6, 7, 0, 14, 15, 18, 6, 5, 20, 12, 16, 9, 19, 2, 11, 19, 1, 9, 13, 17, 15 }, //恋愛
         new[]{ 7, 20, 19, 2, 9, 12, 5, 7, 0, 4, 6, 13, 15, 1, 18, 14, 4, 3, 8, 11, -1 },   //戦車
         new[]{ 8, 0, 1, 18, 3, 19, 20, 0, 8, 11, 2, 16, 6, 14, 4, 10, 18, 5, 12, 5, -1 }, //正義
         new[]{ 9, 11, 16, 20, 7, 17, 12, 4, 11, 9, 12, 15, 0, 18, 19, 2, 13, 8, 3, 10, 1 }, //隠者
         new[]{ 10, 12, 5, 11, 19, 11, 16, 6, 2, 12, 10, 18, 8, 0, 13, 0, 19, 15, 0, 1, 3 }, //運命
         new[]{ 11, 19, 10, 5, 7, 1, 9, 13, 16, 15, 18, 11, 3, 6, 16, 12, 0, 20, 17, 4, -1 },   //剛毅
         new[]{ 12, 9, 13, 17, 10, 16, 19, 15, 6, 0, 8, 3, 12, 16, 5, 7, 2, 18, 14, 14, 9 }, //刑死者
         new[]{ 13, 4, 6, 10, 5, 7, 2, 1, 14, 18, 0, 6, 16, 13, 18, 11, 17, 14, 19, 3, -1 }, //死神
         new[]{ 14, 16, 17, 15, 8, 2, 11, 18, 4, 19, 13, 16, 5, 18, 14, 1, 6, 7, 13, 3, 5 }, //節制
         new[]{ 15, 3, 4, 16, 0, 17, 19, 14, 10, 2, 0, 12, 7, 11, 1, 15, 0, 13, 5, 0, 16 }, //悪魔
         new[]{ 16, 14, 12, 7, 9, 15, 1, 4, 18, 13, 19, 0, 2, 17, 6, 0, 16, 2, 20, 15, 10 }, //塔
         new[]{ 17, 0, 18, 19, 14, 10, 9, 3, 5, 8, 15, 20, 18, 14, 7, 13, 2, 17, 1, 16, 12 }, //星
         new[]{ 18, 6, 15, 2, 16, 11, 13, 8, 12, 3, 0, 17, 14, 19, 13, 5, 20, 1, 18, 20, 2 }, //月
         new[]{ 19, 13, 0, 8, 18, 9, 17, 11, 5, 10, 1, 4, 14, 3, 3, 0, 15, 16, 20, 19, 6 }, //太陽
         new[]{ 20, 4, 11, 0, 19, 14, 15, -1, -1, 1, 3, -1, 9, -1, 5, 16, 10, 12, 2, 6, 20 } //審判
        };

        /// <summary>
        /// Fixed two-way recipes: element 0 is the result name, elements 1 and 2 the ingredients in
        /// either order; each name must match exactly one persona because NameFilter uses Single.
        /// </summary>
        private readonly string[][] excptionlistNormal = {
         new[]{ "アリス","ネビロス","ベリアル"},
         new[]{ "シヴァ", "ランダ", "バロン" },
         new[]{ "ベルゼブブ","アスタロト", "バアル・ゼブル" },
         new[]{ "アルダー","シヴァ", "パールヴァティ" },
         new[]{ "ゼウス","重装ゼウス","セト"}
        };

        /// <summary>
        /// Fixed three-way recipes: element 0 is the result, elements 1 to 3 the ingredients in any
        /// order, under the same single-match rule.
        /// </summary>
        private readonly string[][] excptionlistTriangle = {
         new[]{ "ジャアクフロスト","ジャックフロスト", "ジャックランタン", "キングフロスト"},
         new[]{ "ぺイルライダー", "ホワイトライダー","ブラックライダー","レッドライダー" },
         new[]{ "ノルン","クロト", "ラケシス", "アトロポス" },
         new[]{"ミカエル","ウリエル","ラファエル","ガブリエル"}
        };

        public Spread(List<Persona> inPersonaList)
        {
            // The list is stored by reference, not copied, so later changes to it are seen by
            // every query.
            this.PersonaList = inPersonaList;
        }

        /// <summary>
        /// Returns null when both inputs are the same persona, the table cell is -1, or no persona
        /// of the result arcana lies on the required side of the target level.
        /// </summary>
        public Persona NormalSpread(Persona inA,Persona inB)
        {
            if (inA == inB)
            {
                return null;
            }
            //合体の例外ないか最初にチェック
            var TargetCheck = ExceptionSpread(inA, inB);
            if(TargetCheck!=null)
            {
                return TargetCheck;
            }
            // The cell is cast before the check, so the -1 sentinel is compared as (Arcana)(-1).
            var TargetArcana = (Arcana)NormalMatrix[(int)inA.Arcana][(int)inB.Arcana];
            if(TargetArcana==(Arcana)(-1))
            {
                return null;
            }
            //目標レベルは平均＋1
            int TargetLv = (inA.Lv + inB.Lv) / 2 + 1;
            // Integer division: Lv 10 and 13 give 23 / 2 = 11, plus 1 = 12. Different arcana
            // search upward from TargetLv, same arcana downward.
            if (inA.Arcana != inB.Arcana)
            {
                // Both ingredients are excluded; with TargetLv 12 and candidates at Lv 11, 14 and
                // 16, Lv 11 is ignored and 14 wins.
                var SearchList = PersonaList.Where(p => p != inA && p != inB && p.Arcana == TargetArcana && p.Lv >= TargetLv);
                //該当するペルソナを見つけられなかった場合nullを返す
                if (SearchList.Count() == 0)
                {
                    return null;
                }
                // The query is re-run by Count, Min and First; First takes the earliest persona at
                // the smallest distance, so equal levels resolve by list order.
                int remLv = SearchList.Min(x => Math.Abs(x.Lv - TargetLv));
                var TargetPersona = SearchList.First(x => Math.Abs(x.Lv - TargetLv) == remLv);
                return TargetPersona;
            }
            else
            {
                // Only personas strictly below TargetLv qualify, so the nearest is the highest one
                // under it: with TargetLv 12 and candidates at 9, 11 and 12, Lv 11 is chosen.
                var SearchList = PersonaList.Where(p => p != inA && p != inB && p.Arcana == TargetArcana && p.Lv < TargetLv);
                if (SearchList.Count() == 0)
                {
                    return null;
                }
                int remLv = SearchList.Min(x => Math.Abs(x.Lv - TargetLv));
                var TargetPersona = SearchList.First(x => Math.Abs(x.Lv - TargetLv) == remLv);
                return TargetPersona;
            }
        }

        /// <summary>
        /// Compares names, not persona objects, in either order, and returns the result of the
        /// first recipe that matches.
        /// </summary>
        private Persona ExceptionSpread(Persona inA,Persona inB)
        {
            foreach (var set in excptionlistNormal)
            {
                if((set[1]==inA.Name&&set[2]==inB.Name)||(set[2]==inA.Name&&set[1]==inB.Name))
                {
                    return NameFilter(set[0]);
                    
                }
            }
            return null;
        }

        /// <summary>
        /// 整理と例外処理を行った後の組み合わせ候補とアルカナの対を返します。
        /// </summary>
        /// <param name="inTarget"></param>
        /// <returns></returns>
        public List<PairPersona> SearchNormal(Persona inTarget)
        {
            // Null comes back for a null target and for three-way recipe results, while an empty
            // list means no pair was found; callers must tell these apart.
            if (inTarget == null) return null;
            //例外リストから編集後のペルソナを探す
            foreach (var set in excptionlistTriangle)
            {
                if (set[0] == inTarget.Name) return null;
            }
            foreach (var set in excptionlistNormal)
            {
                // A two-way recipe result has that one pair as its whole answer, without reading
                // the table.
                if (set[0] == inTarget.Name) return new List<PairPersona>() { new PairPersona(NameFilter(set[1]), NameFilter(set[2])) };
            }

            //例外リストから除いた後の編集後のペルソナを探す
            var PairList = SearchArcanaNormal(inTarget);
            var Result = new List<PairPersona>();
            // Each persona of arcana A is tried with each of arcana B through NormalSpread, so
            // level rules and recipes apply exactly as in forward fusion, and a pair is kept only
            // when the result == inTarget. For a same-arcana entry both orders of a pair are tried
            // and can both be kept.
            foreach (var pair in PairList)
            {
                var SearchAList = ArcanaFilter(pair.A);
                var SearchBList = ArcanaFilter(pair.B);
                foreach (var psA in SearchAList)
                {
                    foreach (var psB in SearchBList)
                    {
                        var psC = NormalSpread(psA, psB);
                        if (psC == inTarget) Result.Add(new PairPersona(psA, psB));
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// 組み合わせ表から該当するアルカナの組み合わせの対を返します。対は正順と逆順の両方を返します。
        /// </summary>
        /// <param name="inTarget"></param>
        /// <returns></returns>
        public List<PairArcana> SearchArcanaNormal(Persona inTarget)
        {
            if (inTarget == null)
            {
                return null;
            }
            var PairList = new List<PairArcana>();
            // Collects every cell whose value equals the target's arcana ordinal as an (i, j)
            // arcana pair.
            for (int i = 0; i < NormalMatrix.Count(); i++)
            {
                for (int j = 0; j < NormalMatrix[0].Count(); j++)
                {
                    if (NormalMatrix[i][j] == (int)inTarget.Arcana)
                    {
                        PairList.Add(new PairArcana((Arcana)i, (Arcana)j));
                    }
                }
            }

            var returnPairList = new List<PairArcana>();
            // A pair is dropped when it or its reverse is already kept under PairArcana's Equals,
            // leaving the first-found order of each unordered pair.
            foreach (var pair in PairList)
            {
                var rev = new PairArcana(pair.B, pair.A);
                if (!returnPairList.Contains(pair) && !returnPairList.Contains(rev)) returnPairList.Add(pair);
            }
            return returnPairList;
        }

        /// <summary>
        /// Returns null for repeated inputs, a -1 cell at either step, or no persona at or above
        /// the target level.
        /// </summary>
        public Persona TriangleSpread(Persona inA, Persona inB, Persona inC)
        {
            //重複は無効
            if(inA==inB||inA==inC||inB==inC)
            {
                return null;
            }
            //合体の例外ないか最初にチェック
            var TargetCheck = ExceptionSpread(inA, inB, inC);
            if (TargetCheck != null)
            {
                return TargetCheck;
            }

            //入力をレベルの高い順にソート
            var SearchList = new List<Persona>() { inA, inB, inC };
            // Highest level first; List.Sort is unstable, so tied levels can come out in either
            // order and either one may pick the TriangleMatrix row.
            SearchList.Sort((a, b) => b.Lv - a.Lv);

            //Normal合体を探す
            var c = (Arcana)NormalMatrix[(int)SearchList[1].Arcana][(int)SearchList[2].Arcana];
            // Step one fuses only the arcana of the two lower-level inputs, so no level check
            // applies to this intermediate.
            if (c == (Arcana)(-1))
            {
                return null;
            }
            //Triangle合体を探す
            var TargetArcana = (Arcana)TriangleMatrix[(int)SearchList[0].Arcana][(int)c];
            // Step two crosses the highest-level input's arcana with the intermediate arcana.
            if (TargetArcana == (Arcana)(-1))
            {
                return null;
            }
            //目標レベルは平均＋5
            int TargetLv = (inA.Lv + inB.Lv + inC.Lv) / 3 + 5;
            // Lv 10, 20 and 31 give 61 / 3 = 20, plus 5 = 25; selection matches NormalSpread's
            // different-arcana branch, nearest at or above and first in list order on ties.
            var TargetList = PersonaList.Where(p => p != inA && p != inB && p != inC && p.Arcana == TargetArcana && p.Lv >= TargetLv);
            if (TargetList.Count() == 0)
            {
                return null;
            }
            int remLv = TargetList.Min(x => Math.Abs(x.Lv - TargetLv));
            var TargetPersona = TargetList.First(x => Math.Abs(x.Lv - TargetLv) == remLv);
            return TargetPersona;
        }

        /// <summary>
        /// A recipe applies when all three of its ingredients are among the inputs in any order;
        /// its names are resolved with NameFilter, so a missing or duplicated name throws.
        /// </summary>
        private Persona ExceptionSpread(Persona inA, Persona inB, Persona inC)
        {
            //合体の中に三体合体があったら判定
            foreach (var set in excptionlistTriangle)
            {
                var personaList = new List<Persona>() { inA, inB, inC };
                var remA = NameFilter(set[1]);
                var remB = NameFilter(set[2]);
                var remC = NameFilter(set[3]);
                if (personaList.Contains(remA) && personaList.Contains(remB) && personaList.Contains(remC))
                {
                    return NameFilter(set[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// 指定したアルカナのペルソナ一覧を返します。
        /// </summary>
        /// <param name="inArcana"></param>
        /// <returns></returns>
        private List<Persona> ArcanaFilter(Arcana inArcana)
        {
            var PersonaFoundList = from p in PersonaList
                                   where p.Arcana == inArcana
                                   select p;
            // Materialised so the callers' nested loops do not re-run the query; order follows
            // PersonaList.
            return PersonaFoundList.ToList();
        }

        private Persona NameFilter(string inName)
        {
            var PersonaFind = from p in PersonaList
                              where p.Name == inName
                              select p;
            // Single throws InvalidOperationException when no persona or more than one carries the
            // name.
            return PersonaFind.Single();
        }

        /// <summary>
        /// Reverses both steps of TriangleSpread: first the (highest arcana, intermediate arcana)
        /// cells equal to the target's arcana, then every NormalMatrix cell producing that
        /// intermediate, giving trios of (highest, lower, lower).
        /// </summary>
        public List<TrioArcana> SearchArcanaTriangle(Persona inTarget)
        {
            if (inTarget == null)
            {
                return null;
            }
            var PairList = new List<PairArcana>();
            // Row i is the highest ingredient's arcana and column j the intermediate, so these
            // pairs are ordered in meaning.
            for (int i = 0; i < TriangleMatrix.Count(); i++)
            {
                for (int j = 0; j < TriangleMatrix[0].Count(); j++)
                {
                    if (TriangleMatrix[i][j] == (int)inTarget.Arcana)
                    {
                        PairList.Add(new PairArcana((Arcana)i, (Arcana)j));
                    }
                }
            }

            var returnPairList = new List<PairArcana>();
            foreach (var pair in PairList)
            {
                var rev = new PairArcana(pair.B, pair.A);
                if (!returnPairList.Contains(pair) && !returnPairList.Contains(rev))
                {
                    returnPairList.Add(pair);
                }
            }

            var Output = new List<TrioArcana>();
            // i and j run over every NormalMatrix cell equal to a.B, while a.A stays in the first,
            // highest-level slot.
            foreach (var a in PairList)
            {
                for (int i = 0; i < NormalMatrix.Count(); i++)
                {
                    for (int j = 0; j < NormalMatrix[0].Count(); j++)
                    {
                        if (NormalMatrix[i][j] == (int)a.B)
                        {
                            Output.Add(new TrioArcana(a.A, (Arcana)i, (Arcana)j));
                        }
                    }
                }
            }

            var ReturnOutput = new List<TrioArcana>();
            // Only the two lower slots count as interchangeable: a trio is skipped when it, or it
            // with B and C swapped, is already present under TrioArcana's Equals; A is never
            // swapped because it picks the TriangleMatrix row.
            foreach (var t in Output)
            {
                TrioArcana rev2 = new TrioArcana(t.A, t.C, t.B);
                if (!ReturnOutput.Contains(t) && !ReturnOutput.Contains(rev2)) ReturnOutput.Add(t);
            }
            return ReturnOutput;
        }

        /// <summary>
        /// Returns null for a null target or a two-way recipe result, and the single recipe trio
        /// for a three-way recipe result.
        /// </summary>
        public List<TrioPersona> SearchTriangle(Persona inTarget)
        {
            if (inTarget == null) return null;

            //例外リストから編集後のペルソナを探す
            foreach (var set in excptionlistNormal)
            {
                if (set[0] == inTarget.Name) return null;
            }
            foreach (var set in excptionlistTriangle)
            {
                if (set[0] == inTarget.Name) return new List<TrioPersona>() { new TrioPersona(NameFilter(set[1]), NameFilter(set[2]), NameFilter(set[3])) };
            }

            //例外リストから除いた後の編集後のペルソナを探す
            var TrioList = SearchArcanaTriangle(inTarget);
            var Result = new List<TrioPersona>();
            // Personas of each trio's arcana are combined by brute force through TriangleSpread,
            // so recipes and level rules match forward fusion.
            foreach (var trio in TrioList)
            {
                var SearchAList = ArcanaFilter(trio.A);
                var SearchBList = ArcanaFilter(trio.B);
                var SearchCList = ArcanaFilter(trio.C);
                foreach (var PersonaA in SearchAList)
                {
                    //Aよりレベルの低いペルソナに限定する
                    foreach (var PersonaB in SearchBList.Where(x => x.Lv < PersonaA.Lv))
                    {
                        // B and C must be strictly below A so that A sorts first inside
                        // TriangleSpread and picks the row; with A at Lv 30, a B or C at Lv 30 is
                        // skipped, though B and C may tie with each other.
                        foreach (var PersonaC in SearchCList.Where(x => x.Lv < PersonaA.Lv))
                        {
                            var istarget = TriangleSpread(PersonaA, PersonaB, PersonaC);
                            // Kept only when the result == inTarget; when B and C share an arcana,
                            // both orders can be kept.
                            if (istarget == inTarget) Result.Add(new TrioPersona(PersonaA, PersonaB, PersonaC));
                        }
                    }
                }
            }
            return Result;
        }
    }


}
