namespace Common.ValueObjects
{
    /// <summary>
    /// Método de surtido de la orden (1 Remisión, 2 Factura en orden.metodoSurtido)
    /// </summary>
    public enum MetodoSurtido
    {
        /// <summary>
        /// -1 selects both stored methods, 1 and 2.
        /// </summary>
        TODOS = -1
    }
}
