/*
 * Formats a gold amount held as a decimal string for display.
 */
using System.Numerics;

public class MathChange
{
    static readonly string[] units = { "", "K", "M", "B", "T" };

    //金币显示：10000 以下原样，以上 K M B T 之后两个字母，保留两位小数
    public static string OnChangeGlodNumber(string gold)
    {
        BigInteger number = BigInteger.Parse(gold);
        if (number < 10000)
            return gold;
        int unit = (gold.Length - 1) / 3;
        // 12345 has 5 digits, so unit is 1 and hundredths is 12345 / 10 = 1234, which is shown as
        // 12.34K.
        BigInteger hundredths = number / BigInteger.Pow(10, unit * 3 - 2);
        // Past T, unit 5 gives aa and unit 6 gives ab.
        string name = unit < units.Length ? units[unit]
            : "" + (char)('a' + (unit - units.Length) / 26) + (char)('a' + (unit - units.Length) % 26);
        return hundredths / 100 + "." + (hundredths % 100).ToString("00") + name;
    }
}
