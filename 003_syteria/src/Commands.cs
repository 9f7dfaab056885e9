using System;
using Autodesk.AutoCAD.Runtime;

namespace syteria
{
    /// <summary>
    /// The plug-in's command: the batch plot window, then its open seconds reported to the usage log.
    /// </summary>
    public class Commands
    {
        [CommandMethod("BATCHPLOT")]
        public void BatchPlot()
        {
            DateTime startTime = DateTime.Now;
            using (FormPrintAlpha form = new FormPrintAlpha())
                form.ShowDialog();
            TimeSpan timeSpan = DateTime.Now.Subtract(startTime);
            netInterfcae netInterfcae = new netInterfcae();
            if (GlobalV.ucId != "")
                netInterfcae.sendLogTime((int)timeSpan.TotalSeconds);
            else
                netInterfcae.sendLogTimeGuest((int)timeSpan.TotalSeconds);
        }
    }
}
