/*
 * Keeps each table's lowercase name as a constant, matching the tables that DatosPrueba fills.
 * Changing a value without renaming the table would break any SQL built from that constant.
 */
namespace Common.ValueObjects
{
    /// <summary>
    /// Nombres de las tablas de la base de datos
    /// </summary>
    public static class Tablas
    {
        public const string ORDEN = "orden";
        public const string PROVEEDOR = "proveedor";
        public const string PERSONA = "persona";
        public const string SUCURSAL = "sucursal";
        public const string PRODUCTO_ORDEN = "productoorden";
        public const string PRODUCTO = "producto";
        public const string REMISION = "remision";
        public const string REMISION_LECTURA = "remisionlectura";
        public const string FLUJO_REMISION = "flujoremision";
        public const string FLUJO_REMISION_LECTURA = "flujoremisionlectura";
        public const string TRASPASO = "traspaso";
        public const string FLUJO_TRASPASO = "flujotraspaso";
        public const string CAMION = "camion";
        public const string EMPLEADO = "empleado";
        public const string ENVIO = "envio";
    }
}
