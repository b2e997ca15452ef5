/*
 * Checks BigNumber arithmetic: 1000 to the 30th power plus 7 keeps the 7 exactly where a double
 * would lose it, and the value survives a JSON round trip; floor, ceil and round give whole gold.
 */
using Newtonsoft.Json;
using Xunit;

public class BigNumberTests
{
    [Fact]
    public void GoldStaysExactPastDoublePrecisionAndSurvivesTheSave()
    {
        BigNumber gold = 1;
        for (int i = 0; i < 30; i++)
        {
            gold *= 1000;
        }
        gold += 7;
        Assert.True(gold > (BigNumber)1e90);
        Assert.Equal(7, (gold - (gold - 7)).ToInt32());
        Assert.Equal(gold, JsonConvert.DeserializeObject<BigNumber>(JsonConvert.SerializeObject(gold)));
    }

    [Fact]
    public void RoundingGoesToWholeGold()
    {
        // About 15.5 gold: floor is expected to give 15, ceil and round 16.
        BigNumber cost = (BigNumber)10 * 1.55f;
        Assert.Equal(15, BigNumber.Floor(cost).ToInt32());
        Assert.Equal(16, BigNumber.Ceil(cost).ToInt32());
        Assert.Equal(16, BigNumber.Round(cost).ToInt32());
    }
}
