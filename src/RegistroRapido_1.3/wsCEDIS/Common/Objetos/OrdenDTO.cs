using Common.ValueObjects;

namespace Common.Objetos
{
    /// <summary>
    /// Orden de compra (de un proveedor) o de traspaso (de otra sucursal)
    /// </summary>
    public class OrdenDTO
    {
        /// <summary>
        /// TODAS (-1) leaves the type unfiltered.
        /// </summary>
        public TipoOrden tipoOrden { get; set; }
        public MetodoSurtido metodoSurtido { get; set; }
        public EstatusOrden estatus { get; set; }
        /// <summary>
        /// The tests pass 0 to include every proveedor.
        /// </summary>
        public ProveedorDTO proveedor { get; set; }
        public SucursalDTO sucursal { get; set; }
    }
}
