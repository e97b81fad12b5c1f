namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Outcome of an asynchronous collection operation.
    /// </summary>
    public class CollectionResult
    {
        public CollectionResult(bool resultBool, int resultInt = -1)
        {
            ResultBool = resultBool;
            ResultInt = resultInt;
        }

        public bool ResultBool { get; private set; }

        public int ResultInt { get; private set; }
    }
}
