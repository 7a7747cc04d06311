/*
 * Wraps the supplier id that OrdenDTO carries into report filters.
 */
namespace Common.Objetos
{
    public class ProveedorDTO
    {
        public int idProveedor { get; set; }
    }
}
