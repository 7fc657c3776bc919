// Stand-in for the host program (a parameters manager): the attribute that an encoder writes into,
// and a plain one that keeps the value it was given so the host can show it. Not the real host.
namespace ParametersManager.Valorizations.Attributes
{
    public interface IAttribute
    {
        // An attribute may refuse a value by throwing.
        void ChangeFrom(object source, object value);
    }

    public class ValueAttribute : IAttribute
    {
        public object Value { get; private set; }

        public void ChangeFrom(object source, object value)
        {
            Value = value;
        }
    }
}
