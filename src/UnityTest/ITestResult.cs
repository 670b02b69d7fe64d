namespace UnityTest
{
    /// <summary>
    /// The result of a single test, or the summary of a group of tests.
    /// </summary>
    public interface ITestResult
    {
        /// <summary>
        /// The final status of the test - see the <see cref="ResultState"/> enum.
        /// </summary>
        TestResultState ResultState { get; }

        /// <summary>
        /// A message associated with a test result - can be used to provide farther info associated with test failures or
        ///         skipping.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Print log of an individual test.
        /// </summary>
        string Logs { get; }

        /// <summary>
        /// True if the test was executed.
        /// </summary>
        bool Executed { get; }

        /// <summary>
        /// The test Name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The test FullName.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// The test ID.
        /// </summary>
        string Id { get; }

        /// <summary>
        ///  True if the test (or all the tests in a test suite) passed.
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// The time taken to run this test.
        /// </summary>
        double Duration { get; }

        /// <summary>
        /// The StackTrace.
        /// </summary>
        string StackTrace { get; }

        /// <summary>
        /// True if test is ignored.
        /// </summary>
        bool IsIgnored { get; }
    }
}
