/*
 * Holds the filters that ConsultaReporte's builders read. The tests fill only the members a report
 * needs; for example, usuariosPermisos stays null in the delivered-remisiones test.
 */
using System.Collections.Generic;

namespace Common.Objetos
{
    /// <summary>
    /// Filtros de los reportes de ConsultaReporte
    /// </summary>
    public class ReporteDTO
    {
        public OrdenDTO orden { get; set; }
        public int consecutivo { get; set; }
        public List<string> usuariosPermisos { get; set; }
        public string textoReporte { get; set; }
        public bool esTraspaso { get; set; }
        public bool esEntregados { get; set; }
        public bool esCancelados { get; set; }
        public bool esFrentes { get; set; }
        public bool frentesRecibidos { get; set; }
    }
}
