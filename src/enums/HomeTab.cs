/*
 * Declares a three-member enum, numbered 0 to 2 by declaration order.
 */
namespace Belvara.enums
{
    public enum HomeTab
    {
        Todos,
        Cerca,
        Empresas
    }
}
