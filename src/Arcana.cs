/*
 * Declares the 21 arcana whose ordinal values index the rows and columns of Spread's fusion
 * tables.
 */
namespace PersonaQSpreadSim
{
    public enum Arcana
    {
        愚者,
        魔術師,
        女教皇,
        女帝,
        皇帝,
        法王,
        恋愛,
        戦車,
        正義,
        隠者,
        運命,
        剛毅,
        刑死者,
        死神,
        節制,
        悪魔,
        塔,
        星,
        月,
        太陽,
        審判
    }
}
