/*
 * Conversion delegates from a JSON input to a value, in untyped and typed forms.
 */
namespace LitJson
{
    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
