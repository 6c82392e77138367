namespace TalveVio.Mobile.Views
{
    /// <summary>
    /// The arguments of a call to a function of the reader page, in the order the function takes
    /// them (ReaderWebView.AddJsFunctionCallToQueue).
    /// </summary>
    public class JsFunctionCallParameters<T1, T2, T3, T4, T5>
    {
        public JsFunctionCallParameters(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
        {
            this.Arg1 = arg1;
            this.Arg2 = arg2;
            this.Arg3 = arg3;
            this.Arg4 = arg4;
            this.Arg5 = arg5;
        }

        public T1 Arg1 { get; }

        public T2 Arg2 { get; }

        public T3 Arg3 { get; }

        public T4 Arg4 { get; }

        public T5 Arg5 { get; }
    }
}
