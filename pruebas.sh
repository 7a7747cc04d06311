#!/usr/bin/env bash
# Pruebas de Common sobre MariaDB: instala y arranca el servidor, crea la base cedis y su usuario,
# carga el esquema y corre las pruebas.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mariadb >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
service mariadb start
mariadb -e "drop database if exists cedis; create database cedis;
    create or replace user 'cedis'@'localhost' identified by 'cedis';
    grant all on cedis.* to 'cedis'@'localhost';"
mariadb cedis < src/RegistroRapido_1.3/wsCEDIS/BaseDatos/esquema.sql
dotnet test src/RegistroRapido_1.3/wsCEDIS/Common.Tests/Common.Tests.csproj
