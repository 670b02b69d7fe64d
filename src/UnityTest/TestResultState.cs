namespace UnityTest
{
    /// <summary>
    /// The final status of a test (ITestResult.ResultState): not run, passed, failed or ignored.
    /// </summary>
    public enum TestResultState
    {
        NotRun,
        Success,
        Failure,
        Ignored
    }
}
