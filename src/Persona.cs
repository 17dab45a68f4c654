namespace PersonaQSpreadSim
{
    /// <summary>
    /// ペルソナクラス
    /// </summary>
    public class Persona
    {
        public string Name { get; set; }
        public string ReadingName { get; set; }
        /// <summary>
        /// Used for target-level averages and for choosing the closest-level result.
        /// </summary>
        public int Lv { get; set; }
        /// <summary>
        /// Its numeric value is used as an index into both fusion matrices.
        /// </summary>
        public Arcana Arcana { get; set; }
        public int STR { get; set; }
        public int VIT { get; set; }
        public int DEX { get; set; }
        public int TEC { get; set; }
        public int RES { get; set; }
        public int LUK { get; set; }
    }
}
