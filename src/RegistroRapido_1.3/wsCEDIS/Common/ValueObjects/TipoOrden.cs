namespace Common.ValueObjects
{
    /// <summary>
    /// Tipo de la orden, con el número que guarda la columna orden.tipoOrden
    /// </summary>
    public enum TipoOrden
    {
        ORDEN_COMPRA = 0,
        ORDEN_TRASPASO = 1,
        /// <summary>
        /// -1 is never stored in orden.tipoOrden. It only selects both types.
        /// </summary>
        TODAS = -1
    }
}
