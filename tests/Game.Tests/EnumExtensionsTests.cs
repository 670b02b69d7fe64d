/*
 * Checks that Add, Has and Remove treat each StepFlags bit on its own: adding two flags sets both,
 * and removing one leaves the other set.
 */
using Xunit;

// The flag helpers LogicProcessor keeps its step flags with.
public class EnumExtensionsTests
{
    [Fact]
    public void FlagsAreSetTestedAndClearedOneByOne()
    {
        StepFlags flags = StepFlags.None.Add(StepFlags.SkipLevitation).Add(StepFlags.SkipSpawnNewPieceInRespawn);
        Assert.True(flags.Has(StepFlags.SkipLevitation) && flags.Has(StepFlags.SkipSpawnNewPieceInRespawn));

        flags = flags.Remove(StepFlags.SkipLevitation);
        Assert.False(flags.Has(StepFlags.SkipLevitation));
        Assert.True(flags.Has(StepFlags.SkipSpawnNewPieceInRespawn));
    }
}
