/*
 * One config entry per ID; DataManager reads Gold as the base price and reads Income.
 */
namespace JsonConfigs
{
    public class TuoLuoBase
    {
        public int ID;
        public int Gold;
        public int Attack;
        public int Income;
    }
}
