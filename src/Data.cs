/*
 * Holds the record types the rest of the program passes around: one persona row as read from a CSV
 * file, pairs and trios of personas used as search results, and pairs and trios of arcanas. The
 * arcana pair and trio override Equals and GetHashCode. As a result, separate instances holding
 * the same arcanas in the same order compare equal and hash alike, as dictionary or set keys need.
 */
using CsvHelper;
using System;

namespace PersonaQSpreadSim
{
    public class Persona
    {
        /// <summary>
        /// ReadCSV fills this from the file being read, not from a CSV column.
        /// </summary>
        public Arcana Arcana { set; get; }
        public int Lv { set; get; }             // Lv
        public string Name { set; get; }        // 名前
        public int HP { set; get; }             // HP
        public int SP { set; get; }             // SP
        public string Skill { set; get; }       // スキル（習得Lv）
        public string Type { set; get; }        // 継承タイプ
        public string Comment { set; get; }     // 備考
    }

    public class PairPersona
    {
        public Persona A { set; get; }
        public Persona B { set; get; }
        public PairPersona(Persona inA, Persona inB)
        {
            A = inA;
            B = inB;
        }
    }

    public class TrioPersona
    {
        public Persona A { set; get; }
        public Persona B { set; get; }
        public Persona C { set; get; }

        public TrioPersona(Persona inA, Persona inB, Persona inC)
        {
            A = inA;
            B = inB;
            C = inC;
        }
    }

    public class PairArcana
    {
        public Arcana A { set; get; }
        public Arcana B { set; get; }

        public PairArcana(Arcana inA, Arcana inB)
        {
            A = inA;
            B = inB;
        }

        /// <summary>
        /// Equality needs the exact same runtime type and the same arcanas in the same positions,
        /// so (A, B) and (B, A) are different values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            if((obj as PairArcana).A == A && (obj as PairArcana).B == B)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the two values in base 21: A = 2, B = 5 gives 2 * 21 + 5 = 47, and while
            // both stay in 0 to 20 no two ordered pairs share a hash.
            return (int)A * 21 + (int)B;
        }
    }

    public class TrioArcana
    {
        public Arcana A { set; get; }
        public Arcana B { set; get; }
        public Arcana C { set; get; }

        public TrioArcana(Arcana inA, Arcana inB, Arcana inC)
        {
            A = inA;
            B = inB;
            C = inC;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            if ((obj as TrioArcana).A == A && (obj as TrioArcana).B == B && (obj as TrioArcana).C == C)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The same base-21 scheme over three places: A = 1, B = 2, C = 3 gives (21 + 2) * 21 +
            // 3 = 486.
            return ((int)A * 21 + (int)B) * 21 + (int)C;
        }
    }
}
