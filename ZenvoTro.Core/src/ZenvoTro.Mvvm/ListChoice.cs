namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A value offered in a list, with the text shown for it.
    /// </summary>
    public class ListChoice<T>
    {
        public ListChoice(T value, string text)
        {
            Value = value;
            // Text is what the list shows; Value is what a selection yields.
            Text = text;
        }

        public T Value { get; }

        public string Text { get; }
    }
}
