/*
 * Runs the SQL that ConsultaReporte builds against a MySQL test database and checks the rows it
 * returns. DatosPrueba inserts a small fixed data set once for the class, each test builds a
 * query, and ejecutar binds the same five parameters and reads rows back as text. Most assertions
 * go through columnas, which sorts rows so their order does not matter; the two that compare
 * Select results directly also pin the order the query returns.
 */
using Common.Objetos;
using Common.Querys;
using Common.ValueObjects;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Carga una sola vez los datos de prueba en la base que crea pruebas.sh
    /// </summary>
    public class DatosPrueba
    {
        /// <summary>
        /// Comes from the CEDIS_CONEXION environment variable, with a local server as the fallback;
        /// ejecutar uses the same value, so queries see the inserted rows.
        /// </summary>
        public static readonly string conexion = Environment.GetEnvironmentVariable("CEDIS_CONEXION")
            ?? "Server=localhost;Database=cedis;User ID=cedis;Password=cedis";

        /// <summary>
        /// xUnit creates this once for ConsultaReporteTests through IClassFixture, so the inserts
        /// run once per class. The ids are fixed, and every expectation assumes the tables hold no
        /// other rows.
        /// </summary>
        public DatosPrueba()
        {
            using (var conn = new MySqlConnection(conexion))
            {
                conn.Open();
                // Orders 1 to 4 fall in March in sucursal 1, order 5 belongs to sucursal 2 and
                // order 6 is dated April. Remisiones 1 to 5 and 7 are sucursal 1 deliveries for
                // 2026-03-10, and remision 4 has tipo 4.
                new MySqlCommand(@"
insert into sucursal values (1,'CEDIS','CED'),(2,'Centro','CEN'),(3,'Norte','NOR');
insert into persona values (1,'Juan','Pérez','López'),(2,'Pedro','Ruiz','Gómez'),(3,'Ana','Díaz','Mora');
insert into proveedor values (1,1),(2,3);
insert into producto values (1,'P-001','Pintura blanca'),(2,'P-002','Brocha');
insert into orden values (1,1,0,100,1,'V1',1,'R1',1,'2026-03-02 10:00'),(2,1,0,101,2,'V2',2,'R2',1,'2026-03-03 10:00'),
    (3,1,1,200,2,'',1,'',1,'2026-03-04 10:00'),(4,1,1,201,3,'',1,'',1,'2026-03-05 10:00'),
    (5,2,0,100,1,'',1,'',1,'2026-03-02 10:00'),(6,1,0,102,1,'',1,'',1,'2026-04-10 10:00');
insert into productoorden values (1,1),(1,2),(2,1),(3,2),(4,1),(5,1),(6,2);
insert into camion values (1,'C-01');
insert into empleado values (1,2);
insert into remision (idRemision,idSucursal,consecutivo,tipo,usuarioCreacion,fechaCreacion,fechaEntrega) values
    (1,1,11,1,'ana','2026-03-09 09:00','2026-03-10'),(2,1,12,1,'luis','2026-03-09 09:00','2026-03-10'),
    (3,1,13,1,'ana','2026-03-09 09:00','2026-03-10'),(4,1,14,4,'ana','2026-03-09 09:00','2026-03-10'),
    (5,1,15,1,'o''brien','2026-03-09 09:00','2026-03-10'),(6,2,16,1,'ana','2026-03-09 09:00','2026-03-10'),
    (7,1,17,1,'ana','2026-03-09 09:00','2026-03-10');
insert into flujoremision values (1,5,1,1,'2026-03-10 08:00','2026-03-10 09:00','2026-03-10 10:00','2026-03-10 11:00','2026-03-10 12:00'),
    (2,6,0,0,null,null,null,null,null),(3,2,0,0,'2026-03-10 08:00',null,null,null,null),(4,5,0,0,null,null,null,null,null),
    (5,5,0,0,null,null,null,null,null);
insert into remisionlectura (idRemision,tipo,usuarioCreacion,fechaEntrega) values (1,1,'ana','2026-03-10');
insert into flujoremisionlectura (idRemision,estatus) values (1,2);
insert into envio (idEnvio,idRemision,idSucursalOrigen,idSucursalDestino,estatus) values (1,6,2,1,5),(2,7,1,3,4);
insert into traspaso (idTraspaso,idSucursalOrigen,consecutivo,usuarioCreacion,fechaCreacion,fechaEntrega) values
    (1,1,21,'ana','2026-03-09 09:00','2026-03-10'),(2,1,22,'luis','2026-03-09 09:00','2026-03-10'),(3,1,23,'luis','2026-03-09 09:00','2026-03-10');
insert into flujotraspaso (idTraspaso,estatus,idCamion) values (1,5,0),(2,6,0),(3,3,0);", conn).ExecuteNonQuery();
            }
        }
    }

    public class ConsultaReporteTests : IClassFixture<DatosPrueba>
    {
        private readonly ConsultaReporte consultaReporte = new ConsultaReporte();

        /// <summary>
        /// Ejecuta la consulta como lo hace quien la llama y regresa cada fila como texto por columna
        /// </summary>
        private static List<Dictionary<string, string>> ejecutar(StringBuilder consulta, int idSucursal = 1, string fechaInicio = "2026-03-01",
            string fechaFin = "2026-03-31", int consecutivo = 0, int idSucursalOrigen = 0)
        {
            // Defaults match the fixture: sucursal 1 and all of March 2026, with consecutivo and
            // origin sucursal at 0. All five parameters are always bound.
            var filas = new List<Dictionary<string, string>>();
            using (var conn = new MySqlConnection(DatosPrueba.conexion))
            {
                conn.Open();
                var comando = new MySqlCommand(consulta.ToString(), conn);
                comando.Parameters.AddWithValue("@idSucursal", idSucursal);
                comando.Parameters.AddWithValue("@fechaInicio", fechaInicio);
                comando.Parameters.AddWithValue("@fechaFin", fechaFin);
                comando.Parameters.AddWithValue("@consecutivo", consecutivo);
                comando.Parameters.AddWithValue("@idSucursalOrigen", idSucursalOrigen);
                using (var lector = comando.ExecuteReader())
                {
                    while (lector.Read())
                    {
                        var fila = new Dictionary<string, string>();
                        // Columns are keyed by name, so a repeated name keeps the later value. The
                        // invariant culture renders decimals as 4.00, and SQL NULL becomes an
                        // empty string.
                        for (int i = 0; i < lector.FieldCount; i++)
                            fila[lector.GetName(i)] = Convert.ToString(lector.GetValue(i), CultureInfo.InvariantCulture);
                        filas.Add(fila);
                    }
                }
            }
            return filas;
        }

        private static ReporteDTO reporteOrdenes(TipoOrden tipoOrden, int idProveedor = 0, int idSucursal = 0, int consecutivo = 0)
        {
            return new ReporteDTO
            {
                consecutivo = consecutivo,
                orden = new OrdenDTO
                {
                    tipoOrden = tipoOrden,
                    metodoSurtido = MetodoSurtido.TODOS,
                    estatus = EstatusOrden.TODOS,
                    proveedor = new ProveedorDTO { idProveedor = idProveedor },
                    sucursal = new SucursalDTO { idSucursal = idSucursal }
                }
            };
        }

        /// <summary>
        /// Joins the named columns with '|' and sorts the results ordinally, so a wrong name throws
        /// KeyNotFoundException. For example, order 102 becomes "102|Juan Pérez López|P-002 -
        /// Brocha|CEDIS".
        /// </summary>
        private static string[] columnas(List<Dictionary<string, string>> filas, params string[] nombres)
        {
            return filas.Select(f => string.Join("|", nombres.Select(n => f[n]))).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void reporteOrdenesProductos_porConsecutivo_ignoraElRangoDeFechas()
        {
            // Order 102 is dated 2026-04-10, outside the default March range, so getting it back
            // shows that a consecutivo lookup skips the dates.
            var filas = ejecutar(consultaReporte.reporteOrdenesProductos(reporteOrdenes(TipoOrden.ORDEN_COMPRA, consecutivo: 102)), consecutivo: 102);

            Assert.Equal(new[] { "102|Juan Pérez López|P-002 - Brocha|CEDIS" }, columnas(filas, "Orden", "Proveedor", "Producto", "Sucursal"));
        }

        [Fact]
        public void reporteOrdenesProductos_porFechas_filtraTipoProveedorYSucursalOrigen()
        {
            // Each March order of sucursal 1 appears once per product, so order 100 with two
            // products appears twice. Order 5 (sucursal 2) and order 102 (April) are absent.
            var todas = ejecutar(consultaReporte.reporteOrdenesProductos(reporteOrdenes(TipoOrden.TODAS)));
            // This list is compared unsorted, so the row order is fixed too. Traspaso orders show
            // "Sucursal: " plus the origin name where purchase orders show the supplier's name.
            Assert.Equal(new[] { "100|Juan Pérez López|Remisión", "100|Juan Pérez López|Remisión", "101|Ana Díaz Mora|Factura",
                "200|Sucursal: Centro|Remisión", "201|Sucursal: Norte|Remisión" }, todas.Select(f => f["Orden"] + "|" + f["Proveedor"] + "|" + f["M. Surtido"]));

            var deProveedor = ejecutar(consultaReporte.reporteOrdenesProductos(reporteOrdenes(TipoOrden.ORDEN_COMPRA, idProveedor: 2)));
            Assert.Equal(new[] { "101" }, columnas(deProveedor, "Orden"));

            var deSucursal = ejecutar(consultaReporte.reporteOrdenesProductos(reporteOrdenes(TipoOrden.ORDEN_TRASPASO, idSucursal: 3)));
            Assert.Equal(new[] { "201" }, columnas(deSucursal, "Orden"));
        }

        [Fact]
        public void graficaPedidosLocales_cuentaPorFechaEstatusYTipo()
        {
            // Remisiones 1 and 5 make the delivered tipo 0 count of 2; remision 4 has the same
            // flow estatus 5 but tipo 4 and is not counted.
            var filas = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(false, new List<string>(), false, true));

            Assert.Equal(new[] { "2026-03-10|ENTREGADOS|0|2", "2026-03-10|ENTREGADOS|1|1", "2026-03-10|PENDIENTES|0|1", "2026-03-10|PENDIENTES|1|1" },
                columnas(filas, "fechaEntrega", "estatus", "tipo", "cuantos"));
        }

        [Fact]
        public void graficaPedidos_lecturaYUsuarios()
        {
            var lectura = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(false, new List<string>(), false, false));
            Assert.Equal(new[] { "ENTREGADOS|1|1", "PENDIENTES|0|1", "PENDIENTES|1|1" }, columnas(lectura, "estatus", "tipo", "cuantos"));

            // Luis created only remision 2 (flow estatus 6), traspaso 22 (estatus 6) and traspaso
            // 23 (estatus 3). This lines up tipo 0 with remisiones and tipo 1 with traspasos.
            var deLuis = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(false, new List<string> { "luis" }, false, true));
            Assert.Equal(new[] { "CANCELADOS|0|1", "CANCELADOS|1|1", "PENDIENTES|1|1" }, columnas(deLuis, "estatus", "tipo", "cuantos"));

            // A name with a single quote must still give valid SQL and match only remision 15,
            // whose flow has estatus 5.
            var conComilla = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(false, new List<string> { "o'brien" }, false, true));
            Assert.Equal(new[] { "ENTREGADOS|0|1" }, columnas(conComilla, "estatus", "tipo", "cuantos"));
        }

        [Fact]
        public void graficaFrentes_recibidosContraEnviados()
        {
            // Envio 1 brings remision 6 from sucursal 2 into sucursal 1 with estatus 5, so the
            // received view reports the other sucursal, CEN.
            var recibidos = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(true, new List<string>(), true, false));
            Assert.Equal(new[] { "2|ENTREGADOS|1|CEN" }, columnas(recibidos, "idSucursal", "estatus", "cuantos", "abreviatura"));

            var enviados = ejecutar(consultaReporte.graficaPedidosLocalesFrentes(true, new List<string>(), false, false));
            Assert.Equal(new[] { "3|PENDIENTES|1|NOR" }, columnas(enviados, "idSucursal", "estatus", "cuantos", "abreviatura"));
        }

        [Fact]
        public void informacionEntregados_deRemisiones_sinUsuarios()
        {
            var reporte = new ReporteDTO { textoReporte = "ENTREGADOS", esEntregados = true };

            var filas = ejecutar(consultaReporte.informacionPendientesEntregados(reporte), fechaInicio: "2026-03-10");

            // Remision 11's flow row links camion C-01 and empleado 1 (Pedro Ruiz) and runs from
            // 08:00 to 12:00, matching 4.00. Remision 15 has null flow columns, which come back
            // empty. Remision 14 is delivered but has tipo 4 and is left out.
            Assert.Equal(new[] { "11|ENTREGADO|C-01 - Pedro Ruiz|4.00", "15|ENTREGADO||" }, columnas(filas, "consecutivo", "estatus", "infoRuta", "tTotal"));
        }

        [Fact]
        public void informacionTraspasos_todosEntregadosCanceladosPendientes()
        {
            // Flow estatus 5, 6 and 3 show as ENTREGADO, CANCELADO and CARGANDO. PENDIENTES, with
            // both flags false, leaves only traspaso 23.
            Func<string, bool, bool, string[]> traspasos = (texto, entregados, cancelados) => columnas(ejecutar(consultaReporte.informacionPendientesEntregados(
                new ReporteDTO { esTraspaso = true, textoReporte = texto, esEntregados = entregados, esCancelados = cancelados,
                    usuariosPermisos = new List<string> { "ana", "luis" } }), fechaInicio: "2026-03-10"), "consecutivo", "estatus");

            Assert.Equal(new[] { "21|ENTREGADO", "22|CANCELADO", "23|CARGANDO" }, traspasos("TODOS", false, false));
            Assert.Equal(new[] { "21|ENTREGADO" }, traspasos("ENTREGADOS", true, false));
            Assert.Equal(new[] { "22|CANCELADO" }, traspasos("CANCELADOS", false, true));
            Assert.Equal(new[] { "23|CARGANDO" }, traspasos("PENDIENTES", false, false));
        }

        [Fact]
        public void informacionFrentes_recibidosContraEnviados()
        {
            // idSucursalOrigen holds the other sucursal in both directions: 2 when receiving envio
            // 1 from Centro, 3 when sending envio 2 to Norte. idElemento returns the envio id.
            var recibidos = ejecutar(consultaReporte.informacionPendientesEntregados(new ReporteDTO { esFrentes = true, frentesRecibidos = true, textoReporte = "TODOS" }),
                fechaInicio: "2026-03-10", idSucursalOrigen: 2);
            Assert.Equal(new[] { "16|1|Centro" }, columnas(recibidos, "consecutivo", "idElemento", "sucursal"));

            var enviados = ejecutar(consultaReporte.informacionPendientesEntregados(new ReporteDTO { esFrentes = true, textoReporte = "TODOS" }),
                fechaInicio: "2026-03-10", idSucursalOrigen: 3);
            Assert.Equal(new[] { "17|2|Norte" }, columnas(enviados, "consecutivo", "idElemento", "sucursal"));
        }

        [Fact]
        public void reporteHistorialInventario_productosDeLaSucursalEnElRango()
        {
            var filas = ejecutar(consultaReporte.reporteHistorialInventario());

            // These are the same orders, in the same order, as the full orders report, with order
            // 100 listed once per product.
            Assert.Equal(new[] { "100", "100", "101", "200", "201" }, filas.Select(f => f["consecutivo"]));
        }
    }
}
