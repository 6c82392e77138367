namespace TalveVio.Mobile.Views
{
    /// <summary>
    /// The arguments of a call to a function of the reader page, in the order the function takes
    /// them (ReaderWebView.AddJsFunctionCallToQueue).
    /// </summary>
    public class JsFunctionCallParameters<T1, T2>
    {
        public JsFunctionCallParameters(T1 arg1, T2 arg2)
        {
            this.Arg1 = arg1;
            this.Arg2 = arg2;
        }

        public T1 Arg1 { get; }

        public T2 Arg2 { get; }
    }
}
