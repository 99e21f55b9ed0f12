/*
 * Parameterless delegate that produces an IJsonWrapper instance.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
