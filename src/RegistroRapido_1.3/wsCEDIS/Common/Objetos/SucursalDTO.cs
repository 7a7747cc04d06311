/*
 * Wraps the sucursal id that OrdenDTO carries into report filters.
 */
namespace Common.Objetos
{
    public class SucursalDTO
    {
        public int idSucursal { get; set; }
    }
}
