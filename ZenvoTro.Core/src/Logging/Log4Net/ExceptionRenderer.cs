/*
 * log4net renderer for exceptions that writes the default rendering and then appends the Data
 * entries of the exception and of each inner exception.
 */
using System;
using System.IO;
using log4net.ObjectRenderer;

namespace ZenvoTro.Core.Logging.Log4Net
{
    public class ExceptionRenderer : IObjectRenderer
    {
        private readonly IObjectRenderer _defaultRenderer = new DefaultRenderer();

        public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
        {
            _defaultRenderer.RenderObject(rendererMap, obj, writer);
            // The cast requires obj to be an Exception; any other object throws
            // InvalidCastException after the default text has been written.
            PrintExceptionData((Exception)obj, writer);
        }

        private static void PrintExceptionData(Exception ex, TextWriter writer)
        {            
            // Recurses first, so the data of the innermost exception is printed before that of its
            // outer ones. The header is written only when a level has entries.
            if (ex.InnerException != null)
            {
                PrintExceptionData(ex.InnerException, writer);
            }
            
            if (ex.Data.Count > 0)
            {
                writer.WriteLine("\n--- Additional data for {0}:", ex.GetType());
            }

            foreach (var key in ex.Data.Keys)
            {
                writer.WriteLine("{0}: {1}", key, ex.Data[key]);
            }
        }
    }
}
