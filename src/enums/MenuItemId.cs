namespace Belvara.enums
{
    /// <summary>
    /// The ItemId of each drawer entry built in HomeViewModel.OnCreateMenuSource.
    /// </summary>
    public enum MenuItemId
    {
        CerrarSesion = 0,
        MiPlan = 1,
        Checkin = 2,
        Cuenta = 3,
        AcercaDeApp = 4,
        MisSeminarios = 5,
        Ofertas = 6,
        QuienesSomos = 7
    }
}
