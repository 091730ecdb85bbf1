/*
 * One boss entry, which DataManager files under its ID.
 */
namespace JsonConfigs
{
    public class BossData
    {
        public int ID;
        public string Name;
    }
}
