namespace ZenveRix.Utils
{
    class Logger
    {
        public static Logger Instance => throw new System.NotImplementedException();
        public void Print(string message, string errorCode) { throw new System.NotImplementedException(); }
    }
}
