namespace Common.ValueObjects
{
    /// <summary>
    /// Estatus de la orden (orden.estatus)
    /// </summary>
    public enum EstatusOrden
    {
        /// <summary>
        /// -1 means any status, as the tests use it.
        /// </summary>
        TODOS = -1
    }
}
