/*
 * Builds MySQL query text for the report and chart screens and returns it in a StringBuilder
 * without running it; the caller must bind the named parameters each query uses, such as
 * @idSucursal, @fechaInicio and @fechaFin. Each public method starts a fresh builder and chooses
 * joins, columns and WHERE clauses from its DTO or flag arguments. Enum and id filters are written
 * into the text as integers, while user lists pass through listaValoresSql, which quotes each
 * value. The status-exclusion list is built the same way in the chart and pending/delivered
 * methods, so a permissions list changes which statuses are counted.
 */
using Common.Objetos;
using Common.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Querys
{
    public partial class ConsultaReporte
    {
        /// <summary>
        /// Consulta para exportar el reporte de ordenes de compra
        /// </summary>
        /// <param name="reporteDTO"></param>
        /// <returns></returns>
        public StringBuilder reporteOrdenesProductos(ReporteDTO reporteDTO) {
            StringBuilder consulta = new StringBuilder();

            consulta.Append("select	A.fechaCreacion as Fecha, ");
            // The supplier column depends on tipoOrden: 0 takes the person's full name through the
            // supplier join, 1 takes the branch description. Any other value leaves it null.
            consulta.Append("(case A.tipoOrden when (0) then concat(C.nombre,' ',C.apellidoPaterno,' ',C.apellidoMaterno) when (1) then concat('Sucursal: ',D.descripcion) end) as Proveedor, ");
            consulta.Append("A.consecutivo as Orden, A.vale as Vale, (Case A.metodoSurtido when 1 then 'Remisión' when 2 then 'Factura' else '' end) as 'M. Surtido', referenciaOrden as Referencia, ");
            consulta.Append("concat(F.codigoInterno,' - ',F.descripcion)  as Producto, G.descripcion as Sucursal ");
            consulta.Append(String.Format("from {0} A ",Tablas.ORDEN));
            // Both left joins are guarded by tipoOrden, so for each order only one of the supplier
            // chain (B, C) or the branch D matches on A.idProveedor, and the other yields nulls.
            consulta.Append(String.Format("left join {0} B on (A.idProveedor=B.idProveedor and A.tipoOrden = 0) ", Tablas.PROVEEDOR ));
            consulta.Append(String.Format("left join {0} C on (B.idPersona=C.idPersona) ",Tablas.PERSONA));
            consulta.Append(String.Format("left join {0} D on (A.idProveedor=D.idSucursal and A.tipoOrden = 1) ",Tablas.SUCURSAL ));
            // The inner joins to order lines and products give one row per product in the order,
            // so an order with three products appears three times.
            consulta.Append(String.Format("inner join {0} E on (A.idOrden=E.idOrden) ",Tablas.PRODUCTO_ORDEN ));
            consulta.Append(String.Format("inner	join {0} F on (E.idProducto=F.idProducto) ",Tablas.PRODUCTO ));
            consulta.Append(String.Format("inner	join {0} G on (A.idSucursal=G.idSucursal) ",Tablas.SUCURSAL ));
            // Only orders from the requesting branch are returned, and the caller must bind
            // @idSucursal.
            consulta.Append("where A.idSucursal=@idSucursal ");

            // This filter is applied before the consecutivo check, so it still restricts the
            // result when a single order number is requested.
            if (!reporteDTO.orden.tipoOrden.Equals(TipoOrden.TODAS))
            {
                consulta.Append(String.Format("and A.tipoOrden={0} ", (int)reporteDTO.orden.tipoOrden));
            }
            // A positive consecutivo selects one order and skips the date range and every filter
            // in the else branch. Zero or a negative value falls back to a date search.
            if (reporteDTO.consecutivo > 0)
            {
                consulta.Append("and A.consecutivo=@consecutivo ");
            }
            else
            {
                // Creation dates are reduced to 'YYYY-MM-DD' text and compared as strings, so
                // @fechaInicio and @fechaFin must be bound in that same format, and both ends of
                // the range are included.
                consulta.Append("and DATE_FORMAT(A.fechaCreacion,'%Y-%m-%d') between @fechaInicio and @fechaFin ");
                if (!reporteDTO.orden.metodoSurtido.Equals(MetodoSurtido.TODOS))
                {
                    consulta.Append(String.Format("and A.metodoSurtido={0} ", (int)reporteDTO.orden.metodoSurtido));
                }
                if (!reporteDTO.orden.estatus.Equals(EstatusOrden.TODOS))
                {
                    consulta.Append(String.Format("and A.estatus={0} ", (int)reporteDTO.orden.estatus));
                }
                // A supplier filter is added only when the order type is exactly ORDEN_COMPRA and
                // an id is set. With TODAS or an id of 0, no supplier restriction is applied.
                if (reporteDTO.orden.tipoOrden.Equals(TipoOrden.ORDEN_COMPRA) && reporteDTO.orden.proveedor.idProveedor > 0)
                {
                    consulta.Append(String.Format("and A.idProveedor={0} ", reporteDTO.orden.proveedor.idProveedor));
                }
                // For transfer orders the source branch is kept in A.idProveedor, which matches
                // the join to D above, so the branch id is compared against that column.
                if (reporteDTO.orden.tipoOrden.Equals(TipoOrden.ORDEN_TRASPASO) && reporteDTO.orden.sucursal.idSucursal > 0)
                {
                    consulta.Append(String.Format("and A.idProveedor={0} ", reporteDTO.orden.sucursal.idSucursal));
                }
            }
                    
            // Rows are grouped by order type first, then by order number, which keeps the
            // duplicated product rows of each order together.
            consulta.Append("order by A.tipoOrden,A.consecutivo ");
            return consulta;
        }


        /// <summary>
        /// Consulta para obtener la información de las gráficas en pedidos y frentes
        /// </summary>
        /// <param name="esfrentes"></param>
        /// <param name="usuarioPermisos"></param>
        /// <param name="frentesRecibidos"></param>
        /// <param name="graficaLocal"></param>
        /// <returns></returns>
        public StringBuilder graficaPedidosLocalesFrentes(Boolean esfrentes,List<string> usuarioPermisos, Boolean frentesRecibidos, Boolean graficaLocal) {
            StringBuilder consulta = new StringBuilder();
            // The quoted list is built even when it is empty. It is used only inside the Count() >
            // 0 checks below, so an empty list never yields "in ()".
            string usuarios = listaValoresSql(usuarioPermisos);
            // Statuses inside this list are left out of the joined flow rows. When permissions are
            // given, 6 is dropped from the list, so canceled rows (6 maps to CANCELADOS) are
            // counted too; for example, an empty list excludes 6–14, while one user excludes only
            // 7–14.
            string estatusRemision = "(6,7,8,9,10,11,12,13,14)";
            if (usuarioPermisos.Count() > 0) {
                estatusRemision = "(7,8,9,10,11,12,13,14)";
            }
            if (esfrentes)
            {
                string campoBase ="A.idSucursal ";
                // When counting received shipments, rows are keyed by the remision's own branch;
                // otherwise they are keyed by the destination branch, and that column is aliased
                // idSucursal so both shapes give the same column name.
                if (!frentesRecibidos) {
                    campoBase = "B.idSucursalDestino as idSucursal ";
                }
                // Each row is one count per delivery date, status bucket and branch. Status 5
                // becomes ENTREGADOS, 6 becomes CANCELADOS and every other status PENDIENTES; tipo
                // is fixed at '0'.
                consulta.Append("select 	"+campoBase+", (case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS'  else 'PENDIENTES' end) as estatus, DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') as fechaEntrega, '0' as tipo, count(0) as cuantos, C.abreviatura ");
                consulta.Append("from 	remision A ");
                // This join excludes statuses 6–14 with a fixed list, so estatusRemision and the
                // permissions list have no effect in the shipments branch.
                consulta.Append("inner	join envio B on (A.idRemision=B.idRemision and (B.estatus not in (6,7,8,9,10,11,12,13,14))) ");
                // The branch abbreviation C must come from the same column the rows are keyed by,
                // which is why the sucursal join follows frentesRecibidos.
                if(frentesRecibidos)
                    consulta.Append("inner	join sucursal C on (A.idSucursal=C.idSucursal) ");
                else
                    consulta.Append("inner	join sucursal C on (B.idSucursalDestino=C.idSucursal) ");
                consulta.Append("where 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') between @fechaInicio and @fechaFin ");
                // Received shipments are matched on destination and sent ones on origin, both
                // against @idSucursal. The GROUP BY key changes with them so it agrees with the
                // selected idSucursal column.
                if (frentesRecibidos)
                {
                    consulta.Append("and 	B.idSucursalDestino = @idSucursal ");
                    consulta.Append("group 	by DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d'),(case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS'  else 'PENDIENTES' end),A.idSucursal ");
                }
                else {
                    consulta.Append("and 	B.idSucursalOrigen = @idSucursal ");
                    consulta.Append("group 	by DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d'),(case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS'  else 'PENDIENTES' end),B.idSucursalDestino ");
                }
                // Columns 3 and 2 are fechaEntrega and estatus by position in the select list, so
                // reordering the selected columns changes this sort.
                consulta.Append("order 	by A.idSucursal,3,2 ");
            }
            else {
                // graficaLocal picks the pair of remision tables; the table and its flow table are
                // switched together so the join stays within one pair.
                string flujoRemision = graficaLocal ? Tablas.FLUJO_REMISION: Tablas.FLUJO_REMISION_LECTURA;
                consulta.Append("select 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') as fechaEntrega, (case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS' else 'PENDIENTES' end) as estatus, '0' as tipo, count(0) as cuantos ");
                consulta.Append(String.Format("from 	{0} A ", graficaLocal ? Tablas.REMISION : Tablas.REMISION_LECTURA));
                consulta.Append("inner	join "+ flujoRemision + " B on (A.idRemision=B.idRemision and (B.estatus not in "+ estatusRemision + ")) ");
                consulta.Append("where 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') between @fechaInicio and @fechaFin ");
                // Remisiones with tipo 4 are left out of the local count. The traspaso half below
                // has no such filter.
                consulta.Append("and A.tipo not in (4) ");
                
                // Without permissions every creator is counted; with them only remisiones created
                // by the listed users are counted.
                if (usuarioPermisos.Count()>0)
                    consulta.Append("and A.usuarioCreacion in ("+usuarios+") ");

               consulta.Append("group 	by DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d'), (case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS'  else 'PENDIENTES' end) ");
                // UNION ALL stacks the transfer counts under the remision counts, and tipo '0' or
                // '1' tells the two sources apart. Both selects must keep the same four columns in
                // the same order.
                consulta.Append("union all ");
                consulta.Append("select 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') as fechaEntrega, (case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS' else 'PENDIENTES' end) as estatus, '1' as tipo,count(0) as cuantos ");
                consulta.Append("from 	traspaso A ");
                consulta.Append("inner	join flujotraspaso B on (A.idTraspaso=B.idTraspaso and (B.estatus not in "+ estatusRemision + ")) ");
                consulta.Append("where 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') between @fechaInicio and @fechaFin ");
                if (usuarioPermisos.Count() > 0)
                    consulta.Append("and A.usuarioCreacion in (" + usuarios + ") ");
                consulta.Append("group 	by DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d'), (case B.estatus when 5 then 'ENTREGADOS' when 6 then 'CANCELADOS' else 'PENDIENTES' end) ");
                // Sorting by columns 1 and 2 orders the combined rows by delivery date, then by
                // status bucket, across both sources.
                consulta.Append("order 	by 1,2 ");
                consulta.Append(" ");
                consulta.Append(" ");

            }
            return consulta;
        }

        /// <summary>
        /// consulta para obtener la información a exportar para los reportes de entregados y pendientes
        /// </summary>
        /// <param name="reporteDTO"></param>
        /// <returns></returns>

        public StringBuilder informacionPendientesEntregados(ReporteDTO reporteDTO)
        {
            StringBuilder consulta = new StringBuilder();

            // A null permissions list is replaced with an empty one on the DTO itself, so the
            // Count() checks below cannot fail and the caller's object is changed.
            if (reporteDTO.usuariosPermisos == null) {
                reporteDTO.usuariosPermisos = new List<string>();
            }

            // As in the chart query, the quoted list is used only when at least one user is given.
            string usuarios = listaValoresSql(reporteDTO.usuariosPermisos);
            // With permissions, canceled status 6 is no longer excluded from the flow join, so
            // those users also see canceled records.
            string estatusRemision = "(6,7,8,9,10,11,12,13,14)";
            if (reporteDTO.usuariosPermisos.Count() > 0)
            {
                estatusRemision = "(7,8,9,10,11,12,13,14)";
            }
            // Transfers and remisiones yield the same column names and order, including
            // placeholder values, so the export can read either shape.
            if (reporteDTO.esTraspaso)
            {
                consulta.Append("select 	A.consecutivo, DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') as fechaEntrega, DATE_FORMAT(A.fechaCreacion, '%d/%m/%Y %H:%i:%s') as fechaCreacion, A.atendio as atiende, ");
                consulta.Append("(case B.estatus ");
                consulta.Append("when 0 then 'GUARDADO' when 1 then 'IMPRESO' when 2 then 'PROCESO' when 3 then 'CARGANDO' when 4 then 'EN_RUTA' when 5 then 'ENTREGADO' when 6 then 'CANCELADO' when 7 then 'BLOQUEADO' ");
                consulta.Append("when 8 then 'CLIENTE' when 9 then 'FRENTE' when 10 then 'POR_COBRAR' when 11 then 'PAGADO' when 12 then 'ELIMINAR' when 13 then 'COTIZADO' when 14 then 'NO_ENTREGADO' ");
                consulta.Append("end) as estatus, ");
                // Route text is filled only when a truck is assigned. Driver name parts come from
                // left joins, so a missing driver gives a null concat.
                consulta.Append("(case when B.idCamion > 0 then (concat(D.codigoInterno, ' - ',F.nombre,' ', F.apellidoPaterno)) else '' end )as infoRuta, ");
                consulta.Append("C.descripcion as sucursal, ");
                consulta.Append("A.idTraspaso as idElemento, ");
                consulta.Append("A.idSucursalOrigen as idSucursalOrigen, ");
                //SE COLOCAN LAS COLUMNAS DE IMPRESO Y PROCESO POR TEMA DE CONSISTENCIA
				consulta.Append("(case DATE_FORMAT(B.fechaImpreso, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaImpreso, '%d/%m/%Y %H:%i:%s') end ) as fechaImpreso, (case DATE_FORMAT(B.fechaProceso, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaProceso, '%d/%m/%Y %H:%i:%s') end ) as fechaProceso, (case DATE_FORMAT(B.fechaCargando, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaCargando, '%d/%m/%Y %H:%i:%s') end ) as fechaCargando, (case DATE_FORMAT(B.fechaRuta, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaRuta, '%d/%m/%Y %H:%i:%s') end ) as fechaRuta, (case DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') end ) as fechaEntregado, 'N/A' as express, 'N/A' as pagado, A.motivoCancelacion as comentarios, B.estatus as status, round(GREATEST(((UNIX_TIMESTAMP(B.fechaProceso) - UNIX_TIMESTAMP(B.fechaImpreso))/ 3600),0),2) as impresoProceso, round(GREATEST(((UNIX_TIMESTAMP(B.fechaCargando) - UNIX_TIMESTAMP(B.fechaProceso))/ 3600),0),2) as procesoCargando, round(GREATEST(((UNIX_TIMESTAMP(B.fechaRuta) - UNIX_TIMESTAMP(B.fechaCargando))/ 3600),0),2) as cargandoRuta, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaRuta))/ 3600),0),2) as rutaEntregado, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaImpreso))/ 3600),0),2) as tTotal ");
                // The duration columns above are hours between flow timestamps: the second
                // difference divided by 3600, raised to 0 if negative and rounded to 2 places, so
                // 5400 seconds gives 1.5. Timestamps that format to the placeholder text in the
                // CASE are shown blank.
                consulta.Append(String.Format("from 	{0} A ", Tablas.TRASPASO));
                consulta.Append(String.Format("inner	join {0} B on (A.idTraspaso=B.idTraspaso and (B.estatus not in {1})) ",Tablas.FLUJO_TRASPASO,estatusRemision));
                consulta.Append(String.Format("inner	join {0} C on (A.idSucursalOrigen=C.idSucursal) ", Tablas.SUCURSAL));
                consulta.Append(String.Format("left join {0} D on (B.idCamion=D.idCamion) ", Tablas.CAMION));
                consulta.Append(String.Format("left join {0} E on (B.chofer=E.idEmpleado) ", Tablas.EMPLEADO));
                consulta.Append(String.Format("left join {0} F on (E.idPersona=F.idPersona) ", Tablas.PERSONA));
                // Only one delivery day is matched against @fechaInicio; @fechaFin is not used by
                // this query.
                consulta.Append("where 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d')=@fechaInicio ");
                if (reporteDTO.usuariosPermisos.Count() > 0)
                    consulta.Append("and A.usuarioCreacion in (" + usuarios + ") ");
                if (reporteDTO.textoReporte != "TODOS") {
                    if (reporteDTO.esEntregados)
                    {
                        consulta.Append("and B.estatus in (5) ");
                    }
                    else {
                        if (reporteDTO.esCancelados)
                        {
                            consulta.Append("and B.estatus in (6) ");
                        }
                        else {
                            consulta.Append("and B.estatus not in (5,6) ");
                        }
                    }
                }
                if (reporteDTO.textoReporte != "TODOS")
                {
                    consulta.Append("order by 1,2,3 ");
                }
                else {
                    consulta.Append("order by status, 1 ");
                }
            }
            else {
                //SE OCUPA EN EL REPORTE DE ENTREGADOS
                consulta.Append("select 	A.consecutivo, DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d') as fechaEntrega, DATE_FORMAT(A.fechaCreacion, '%d/%m/%Y %H:%i:%s') as fechaCreacion, A.atiende, ");
                consulta.Append("(case B.estatus ");
                consulta.Append("when 0 then 'GUARDADO' when 1 then 'IMPRESO' when 2 then 'PROCESO' when 3 then 'CARGANDO' when 4 then 'EN_RUTA' when 5 then 'ENTREGADO' when 6 then 'CANCELADO' when 7 then 'BLOQUEADO' ");
                consulta.Append("when 8 then 'CLIENTE' when 9 then 'FRENTE' when 10 then 'POR_COBRAR' when 11 then 'PAGADO' when 12 then 'ELIMINAR' when 13 then 'COTIZADO' when 14 then 'NO_ENTREGADO' ");
                consulta.Append("end) as estatus, ");
                consulta.Append("(case when B.idCamion > 0 then (concat(D.codigoInterno, ' - ',F.nombre,' ', F.apellidoPaterno)) else '' end )as infoRuta, ");
                // For shipments, the branch shown is the origin (C) when they are received and the
                // destination (G) when they are sent, and the shipment id stands in as idElemento.
                if (reporteDTO.esFrentes)
                {
                    if (reporteDTO.frentesRecibidos)
                    {
                        consulta.Append("C.descripcion as sucursal, ");
                    }
                    else {
                        consulta.Append("G.descripcion as sucursal, ");
                    }
                    consulta.Append("B.idEnvio as idElemento, ");
                }
                else {
                    consulta.Append("C.descripcion as sucursal, ");
                    consulta.Append("A.idRemision as idElemento, ");
                }
                // No trailing comma here; each following column group starts with its own leading
                // comma so the branches below can be appended in either form.
                consulta.Append("A.idSucursal as idSucursalOrigen ");
                //SE COLOCAN LAS COLUMNAS DE IMPRESO Y PROCESO POR TEMA DE CONSISTENCIA
                if (reporteDTO.esFrentes)
                {
                    // Shipments have no printed or processing stage, so both columns get the
                    // current time formatted as text rather than stored values.
                    consulta.Append(",DATE_FORMAT(now(), '%d/%m/%Y %H:%i:%s') as fechaImpreso,DATE_FORMAT(now(), '%d/%m/%Y %H:%i:%s') as fechaProceso,(case DATE_FORMAT(B.fechaCargado, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaCargado, '%d/%m/%Y %H:%i:%s') end ) as fechaCargando,(case DATE_FORMAT(B.fechaEnRuta, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaEnRuta, '%d/%m/%Y %H:%i:%s') end ) as fechaRuta,(case DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') end ) as fechaEntregado ");
                    // For shipments impresoProceso is fixed at '0.00', and the first duration and
                    // the total are measured from the shipment's creation time instead of a
                    // printed time.
                    consulta.Append(",(case A.envioExpress when 1 then 'SI' else 'NO' end) as express, (case A.pagado when 1 then 'SI' else 'NO' end) as pagado, A.motivoCancelacion as comentarios, B.estatus as status, '0.00' as impresoProceso, round(GREATEST(((UNIX_TIMESTAMP(B.fechaCargado) - UNIX_TIMESTAMP(B.fechaCreacion))/ 3600),0),2) as procesoCargando, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEnRuta) - UNIX_TIMESTAMP(B.fechaCargado))/ 3600),0),2) as cargandoRuta, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaEnRuta))/ 3600),0),2) as rutaEntregado, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaCreacion))/ 3600),0),2) as tTotal ");
                }
                else
                {
                    consulta.Append(",DATE_FORMAT(B.fechaImpreso, '%d/%m/%Y %H:%i:%s') as fechaImpreso,(case DATE_FORMAT(B.fechaProceso, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaProceso, '%d/%m/%Y %H:%i:%s') end ) as fechaProceso, (case DATE_FORMAT(B.fechaCargando, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaCargando, '%d/%m/%Y %H:%i:%s') end ) as fechaCargando, (case DATE_FORMAT(B.fechaRuta, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaRuta, '%d/%m/%Y %H:%i:%s') end ) as fechaRuta, (case DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') when '01/01/0001 00:00:00' then '' else DATE_FORMAT(B.fechaEntregado, '%d/%m/%Y %H:%i:%s') end ) as fechaEntregado ");
                    // Durations use the same hours formula as transfers: for example, fechaImpreso
                    // 10:00 and fechaProceso 12:30 give impresoProceso 2.5, and a negative gap is
                    // shown as 0.
                    consulta.Append(",(case A.envioExpress when 1 then 'SI' else 'NO' end) as express, (case A.pagado when 1 then 'SI' else 'NO' end) as pagado, A.motivoCancelacion as comentarios, B.estatus as status, round(GREATEST(((UNIX_TIMESTAMP(B.fechaProceso) - UNIX_TIMESTAMP(B.fechaImpreso))/ 3600),0),2) as impresoProceso, round(GREATEST(((UNIX_TIMESTAMP(B.fechaCargando) - UNIX_TIMESTAMP(B.fechaProceso))/ 3600),0),2) as procesoCargando, round(GREATEST(((UNIX_TIMESTAMP(B.fechaRuta) - UNIX_TIMESTAMP(B.fechaCargando))/ 3600),0),2) as cargandoRuta, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaRuta))/ 3600),0),2) as rutaEntregado, round(GREATEST(((UNIX_TIMESTAMP(B.fechaEntregado) - UNIX_TIMESTAMP(B.fechaImpreso))/ 3600),0),2) as tTotal ");
                }
                consulta.Append(String.Format("from 	{0} A ", Tablas.REMISION));
                // esFrentes swaps the flow table for the shipment table; both are aliased B so the
                // later joins and filters on B work for either.
                if (reporteDTO.esFrentes)
                {
                    consulta.Append(String.Format("inner	join {0} B on (A.idRemision=B.idRemision and (B.estatus not in {1})) ",Tablas.ENVIO,estatusRemision));
                }
                else
                {
                    consulta.Append(String.Format("inner	join {0} B on (A.idRemision=B.idRemision and (B.estatus not in {1})) ",Tablas.FLUJO_REMISION,estatusRemision));
                }
                consulta.Append(String.Format("inner	join {0} C on (A.idSucursal=C.idSucursal) ", Tablas.SUCURSAL));
                consulta.Append(String.Format("left join {0} D on (B.idCamion=D.idCamion) ", Tablas.CAMION));
                consulta.Append(String.Format("left join {0} E on (B.chofer=E.idEmpleado) ", Tablas.EMPLEADO));
                consulta.Append(String.Format("left join {0} F on (E.idPersona=F.idPersona) ",Tablas.PERSONA));
                if (reporteDTO.esFrentes)
                {
                    // The destination branch join is added only for shipments, because G is
                    // referenced only in the esFrentes column above.
                    consulta.Append(String.Format("inner join {0} G on (B.idSucursalDestino=G.idSucursal) ",Tablas.SUCURSAL));
                }
                consulta.Append("where 	DATE_FORMAT(A.fechaEntrega,'%Y-%m-%d')=@fechaInicio ");
                // As in the chart, remisiones with tipo 4 never appear in this export.
                consulta.Append("and A.tipo not in (4) ");
                if (reporteDTO.usuariosPermisos.Count() > 0)
                    consulta.Append("and A.usuarioCreacion in (" + usuarios + ") ");
                if (reporteDTO.esFrentes)
                {
                    // Both ends of the shipment are fixed: received ones need destination
                    // @idSucursal and origin @idSucursalOrigen; sent ones swap the two, so the
                    // caller must bind both parameters.
                    if (reporteDTO.frentesRecibidos)
                    {
                        consulta.Append("and B.idSucursalDestino = @idSucursal ");
                        consulta.Append("and B.idSucursalOrigen = @idSucursalOrigen ");
                    }
                    else
                    {
                        consulta.Append("and B.idSucursalOrigen = @idSucursal ");
                        consulta.Append("and B.idSucursalDestino = @idSucursalOrigen ");
                    }
                }
                // Same status narrowing as the transfer branch, applied to the flow or shipment
                // status B.estatus.
                if (reporteDTO.textoReporte != "TODOS")
                {
                    if (reporteDTO.esEntregados)
                    {
                        consulta.Append("and B.estatus in (5) ");
                    }
                    else
                    {
                        if (reporteDTO.esCancelados)
                        {
                            consulta.Append("and B.estatus in (6) ");
                        }
                        else
                        {
                            consulta.Append("and B.estatus not in (5,6) ");
                        }
                    }
                }
                if (reporteDTO.textoReporte != "TODOS")
                {
                    // Positional sort over consecutivo, delivery date and creation date, so the
                    // first three selected columns must stay in that order.
                    consulta.Append("order by 1,2,3 ");
                }
                else
                {
                    consulta.Append("order by status, 1 ");
                }
            }

            return consulta;
        }

        /// <summary>
        /// Turns values into a comma-separated list of single-quoted SQL literals: backslashes are
        /// doubled first, then quotes; a null becomes an empty literal. For example, ["a", "b'c"]
        /// gives 'a','b''c'. An empty input yields an empty string.
        /// </summary>
        private static string listaValoresSql(IEnumerable<string> valores)
        {
            // Escaping backslashes before quotes matters: doing it the other way would double the
            // backslash that could precede an already doubled quote.
            return string.Join(",", valores.Select(v => "'" + (v ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'"));
        }

        public StringBuilder reporteHistorialInventario()
        {
            StringBuilder consulta = new StringBuilder();
            // The whole report comes from a stored procedure called with a literal first argument
            // and the date range; the caller must bind @fechaInicio and @fechaFin.
            consulta.Append("call reporteBerel(1,@fechaInicio,@fechaFin); ");
            return consulta;
        }

    }
}
