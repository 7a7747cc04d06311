-- Esquema de la base de datos del CEDIS que leen las consultas de Common (Querys/ConsultaReporte.cs)
-- y el procedimiento reporteBerel del historial de inventario.

create table sucursal (
    idSucursal int not null primary key,
    descripcion varchar(100),
    abreviatura varchar(10)
);

create table persona (
    idPersona int not null primary key,
    nombre varchar(100),
    apellidoPaterno varchar(100),
    apellidoMaterno varchar(100)
);

create table proveedor (
    idProveedor int not null primary key,
    idPersona int
);

create table producto (
    idProducto int not null primary key,
    codigoInterno varchar(50),
    descripcion varchar(200)
);

create table orden (
    idOrden int not null primary key,
    idSucursal int,
    tipoOrden int,
    consecutivo int,
    idProveedor int,
    vale varchar(50),
    metodoSurtido int,
    referenciaOrden varchar(100),
    estatus int,
    fechaCreacion datetime
);

create table productoorden (
    idOrden int,
    idProducto int
);

create table camion (
    idCamion int not null primary key,
    codigoInterno varchar(50)
);

create table empleado (
    idEmpleado int not null primary key,
    idPersona int
);

create table remision (
    idRemision int not null primary key,
    idSucursal int,
    consecutivo int,
    tipo int,
    usuarioCreacion varchar(50),
    atiende varchar(100),
    envioExpress int,
    pagado int,
    motivoCancelacion varchar(200),
    fechaCreacion datetime,
    fechaEntrega datetime
);

create table flujoremision (
    idRemision int,
    estatus int,
    idCamion int,
    chofer int,
    fechaImpreso datetime,
    fechaProceso datetime,
    fechaCargando datetime,
    fechaRuta datetime,
    fechaEntregado datetime
);

create table remisionlectura like remision;

create table flujoremisionlectura like flujoremision;

create table envio (
    idEnvio int not null primary key,
    idRemision int,
    idSucursalOrigen int,
    idSucursalDestino int,
    estatus int,
    idCamion int,
    chofer int,
    fechaCreacion datetime,
    fechaCargado datetime,
    fechaEnRuta datetime,
    fechaEntregado datetime
);

create table traspaso (
    idTraspaso int not null primary key,
    idSucursalOrigen int,
    consecutivo int,
    usuarioCreacion varchar(50),
    atendio varchar(100),
    motivoCancelacion varchar(200),
    fechaCreacion datetime,
    fechaEntrega datetime
);

create table flujotraspaso (
    idTraspaso int,
    estatus int,
    idCamion int,
    chofer int,
    fechaImpreso datetime,
    fechaProceso datetime,
    fechaCargando datetime,
    fechaRuta datetime,
    fechaEntregado datetime
);

-- Historial de inventario de una sucursal: los productos de sus órdenes de compra y de traspaso
-- creadas entre dos fechas ('yyyy-MM-dd'), de la más antigua a la más reciente.
delimiter //
create procedure reporteBerel(in sucursalInventario int, in fechaDesde varchar(10), in fechaHasta varchar(10))
begin
    select A.fechaCreacion as Fecha, A.tipoOrden, A.consecutivo, C.codigoInterno, C.descripcion
    from orden A
    inner join productoorden B on (A.idOrden=B.idOrden)
    inner join producto C on (B.idProducto=C.idProducto)
    where A.idSucursal=sucursalInventario
    and DATE_FORMAT(A.fechaCreacion,'%Y-%m-%d') between fechaDesde and fechaHasta
    order by A.fechaCreacion, A.consecutivo;
end //
delimiter ;
