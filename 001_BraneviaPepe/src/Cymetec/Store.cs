/*
 * Three storefront choices, numbered 0 to 2 in declaration order.
 */
namespace Cymetec
{
    public enum Store
    {
        Apple,
        Google,
        Amazon
    }
}
