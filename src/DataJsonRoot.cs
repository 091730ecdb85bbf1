/*
 * Whole shape of the config JSON, one array per entry type.
 */
namespace JsonConfigs
{
    public class DataJsonRoot
    {
        public TuoLuoBase[] TuoLuoBase;
        public BossData[] BossData;
    }
}
