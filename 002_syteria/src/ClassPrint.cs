/*
 * Measures the curves in the drawing's current space, including curves nested inside block
 * references, to decide whether the drawing is wider than it is tall, and plots the drawing to a
 * PDF device. IsHorizontal walks the current space and expands block references through
 * CollectCurves into the shared curveList. It then folds each bounded curve into a running box
 * with UpdateExtents. SizeHorizontal makes the same wider-than-tall decision from a size string
 * instead. printdwg drives the command-line plot through acedCmd, while Plot builds settings with
 * CreatePlotInfo and runs the plot engine directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using syteria;
namespace syteria
{
	public class ClassPrint
	{
		/// <summary>
		/// Shared scratch buffer that CollectCurves fills with exploded curves; the measuring
		/// methods clear it before each block reference and dispose every curve they read from it.
		/// </summary>
		private static List<Curve> curveList = new List<Curve>();

		/// <summary>
		/// Native entry point that runs a command described by a result buffer chain; printdwg
		/// passes the chain's unmanaged pointer.
		/// </summary>
		[DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedCmd")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int acedCmd(IntPtr p_0);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsHorizontal()
		{
			Database workingDatabase = HostApplicationServices.WorkingDatabase;
			using Transaction transaction = workingDatabase.TransactionManager.StartTransaction();
			BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(workingDatabase.CurrentSpaceId, OpenMode.ForRead);
			// Start the box inverted so the first measured curve replaces all four values. With no
			// measurable curve, both spans stay negative infinity and the comparison returns
			// false.
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			foreach (ObjectId item in blockTableRecord)
			{
				Entity entity = (Entity)transaction.GetObject(item, OpenMode.ForRead);
				// Leaders and dimensions are left out of the measured box.
				if (entity is Leader || entity is Dimension)
				{
					continue;
				}
				if (entity is BlockReference)
				{
					// Clear the buffer first so curves from the previous block reference are not
					// measured or disposed twice.
					curveList.Clear();
					CollectCurves((BlockReference)entity);
					for (int i = 0; i < curveList.Count; i++)
					{
						Curve e = curveList[i];
						UpdateExtents(e, ref minX, ref minY, ref maxX, ref maxY);
						// The exploded curves are copies made by CollectCurves, so they are
						// disposed here once measured.
						e.Dispose();
					}
				}
				else if (entity is Curve e2)
				{
					UpdateExtents(e2, ref minX, ref minY, ref maxX, ref maxY);
				}
			}
			// Strictly wider wins; a square box counts as not horizontal.
			if (maxX - minX > maxY - minY)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsHorizontal(ref Point3d Pointbase, ref double dlenth, ref double dheight)
		{
			Database workingDatabase = HostApplicationServices.WorkingDatabase;
			using Transaction transaction = workingDatabase.TransactionManager.StartTransaction();
			BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(workingDatabase.CurrentSpaceId, OpenMode.ForRead);
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			foreach (ObjectId item in blockTableRecord)
			{
				Entity entity = (Entity)transaction.GetObject(item, OpenMode.ForRead);
				if (entity is Leader || entity is Dimension)
				{
					continue;
				}
				if (entity is BlockReference)
				{
					curveList.Clear();
					CollectCurves((BlockReference)entity);
					for (int i = 0; i < curveList.Count; i++)
					{
						Curve e = curveList[i];
						UpdateExtents(e, ref minX, ref minY, ref maxX, ref maxY);
						e.Dispose();
					}
				}
				else if (entity is Curve e2)
				{
					UpdateExtents(e2, ref minX, ref minY, ref maxX, ref maxY);
				}
			}
			// Lower-left corner of the box; Z is forced to zero.
			Pointbase = new Point3d(minX, minY, 0.0);
			// Width and height of the box; with nothing measured they come out as negative
			// infinity.
			dlenth = maxX - minX;
			dheight = maxY - minY;
			if (maxX - minX > maxY - minY)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CollectCurves(BlockReference explodeObj)
		{
			try
			{
				DBObjectCollection dBObjectCollection = new DBObjectCollection();
				explodeObj.Explode(dBObjectCollection);
				// Each exploded object either goes into curveList or is disposed here.
				foreach (DBObject item in dBObjectCollection)
				{
					// A nested reference is exploded recursively; as it is not a Curve, it then
					// reaches the dispose branch below.
					if (item is BlockReference)
					{
						BlockReference explodeObj2 = (BlockReference)item;
						CollectCurves(explodeObj2);
					}
					else if (item is Leader)
					{
						item.Dispose();
						continue;
					}
					if (item is Curve)
					{
						curveList.Add((Curve)item);
					}
					else
					{
						item.Dispose();
					}
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateExtents(Curve crv, ref double cx, ref double cy, ref double fx, ref double fy)
		{
			// Construction lines and rays are unbounded: they have no extents to measure.
			if (crv is Xline || crv is Ray)
			{
				return;
			}
			if (cx > crv.GeometricExtents.MinPoint.X)
			{
				cx = crv.GeometricExtents.MinPoint.X;
			}
			if (cy > crv.GeometricExtents.MinPoint.Y)
			{
				cy = crv.GeometricExtents.MinPoint.Y;
			}
			if (fx < crv.GeometricExtents.MaxPoint.X)
			{
				fx = crv.GeometricExtents.MaxPoint.X;
			}
			if (fy < crv.GeometricExtents.MaxPoint.Y)
			{
				fy = crv.GeometricExtents.MaxPoint.Y;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool SizeHorizontal(string framesize)
		{
			bool result = false;
			try
			{
				// Both markers are case-sensitive; without either one the result is false.
				if (framesize.Contains("X") && framesize.Contains("m"))
				{
					// The length runs from just after the X up to and including the first "m". If
					// "m" comes before "X", the negative length throws and the catch returns
					// false.
					framesize = framesize.Substring(framesize.IndexOf("X") + 1, framesize.IndexOf("m") - framesize.IndexOf("X"));
					int num = 0;
					string firstNumber = "";
					// The first number must start right at the cut; a leading non-digit leaves
					// firstNumber empty and the result false.
					for (; num < framesize.Length; num++)
					{
						if ((framesize[num] > '9' || framesize[num] < '0') && framesize[num] != '.')
						{
							break;
						}
						firstNumber += framesize[num];
					}
					string secondNumber = "";
					// Non-digits before the second number are skipped; the first non-digit after
					// it ends the scan.
					for (; num < framesize.Length; num++)
					{
						if ((framesize[num] <= '9' && framesize[num] >= '0') || framesize[num] == '.')
						{
							secondNumber += framesize[num];
						}
						else if (secondNumber != "")
						{
							break;
						}
					}
					if (firstNumber != "" && secondNumber != "")
					{
						double first = 0.0;
						double second = 0.0;
						if (double.TryParse(firstNumber, out first) && double.TryParse(secondNumber, out second) && first > second)
						{
							return true;
						}
					}
				}
			}
			catch
			{
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void printdwg()
		{
			string pdfDevice = "";
			PlotConfigInfoCollection devices = PlotConfigManager.Devices;
			// The last matching device wins; with no match the device name stays empty.
			foreach (PlotConfigInfo item in devices)
			{
				string deviceName = item.DeviceName;
				if (deviceName.ToUpper().Contains("PDF") && deviceName.ToUpper().Contains("DRIVER.PC3") && !deviceName.ToUpper().Contains("DWG"))
				{
					pdfDevice = deviceName;
				}
			}
			string a4Media = "";
			// The COM layout object is used so the device can be set before its media names are
			// listed.
			Autodesk.AutoCAD.Interop.AcadDocument acadDocument = (Autodesk.AutoCAD.Interop.AcadDocument)DocumentExtension.GetAcadDocument(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
			Autodesk.AutoCAD.Interop.Common.AcadLayout activeLayout = acadDocument.ActiveLayout;
			activeLayout.ConfigName = pdfDevice;
			string[] mediaNames = (string[])activeLayout.GetCanonicalMediaNames();
			// The last media name containing the A4 name is used; with none it stays empty.
			foreach (string mediaName in mediaNames)
			{
				if (mediaName.Contains("ISO_expand_A4_(210.00_x_297.00_MM)"))
				{
					a4Media = mediaName;
				}
			}
			using ResultBuffer resultBuffer = new ResultBuffer();
			// The entries are the command name followed by its answers in prompt order. Adding or
			// removing one shifts every later answer onto the wrong prompt.
			resultBuffer.Add(new TypedValue(5005, "-plot"));
			resultBuffer.Add(new TypedValue(5005, "Y"));
			resultBuffer.Add(new TypedValue(5005, ""));
			resultBuffer.Add(new TypedValue(5005, pdfDevice));
			resultBuffer.Add(new TypedValue(5005, a4Media));
			resultBuffer.Add(new TypedValue(5005, "Millimeters"));
			resultBuffer.Add(new TypedValue(5005, "Landscape"));
			resultBuffer.Add(new TypedValue(5005, "No"));
			resultBuffer.Add(new TypedValue(5005, "Window"));
			resultBuffer.Add(new TypedValue(5005, "E,A,0"));
			resultBuffer.Add(new TypedValue(5005, ""));
			resultBuffer.Add(new TypedValue(5005, "Y"));
			resultBuffer.Add(new TypedValue(5005, "Center"));
			resultBuffer.Add(new TypedValue(5005, "No"));
			resultBuffer.Add(new TypedValue(5005, "monochrome.ctb"));
			resultBuffer.Add(new TypedValue(5005, "No"));
			resultBuffer.Add(new TypedValue(5005, "No"));
			resultBuffer.Add(new TypedValue(5005, "Y"));
			acedCmd(resultBuffer.UnmanagedObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static PlotInfo CreatePlotInfo(Document doc, Extents2d exArea, string strPrinter, int iSize)
		{
			Database database = doc.Database;
			// The document lock is held while the plot settings are built from the layout.
			using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				using Transaction transaction = database.TransactionManager.StartTransaction();
				LayoutManager current = LayoutManager.Current;
				Layout layout = transaction.GetObject(current.GetLayoutId(current.CurrentLayout), OpenMode.ForRead) as Layout;
				PlotInfo plotInfo = new PlotInfo();
				plotInfo.Layout = layout.ObjectId;
				// Copying the layout gives a settings object that can be overridden without
				// opening the layout for write.
				PlotSettings plotSettings = new PlotSettings(layout.ModelType);
				plotSettings.CopyFrom(layout);
				PlotSettingsValidator validator = PlotSettingsValidator.Current;
				validator.SetPlotWindowArea(plotSettings, exArea);
				validator.SetPlotType(plotSettings, Autodesk.AutoCAD.DatabaseServices.PlotType.Window);
				validator.SetPlotRotation(plotSettings, PlotRotation.Degrees000);
				validator.SetUseStandardScale(plotSettings, true);
				validator.SetStdScaleType(plotSettings, StdScaleType.ScaleToFit);
				validator.SetPlotCentered(plotSettings, true);
				if (iSize == 3)
				{
					// Setting the device first, with no media, is needed before its media list can
					// be read.
					validator.SetPlotConfigurationName(plotSettings, strPrinter, null);
					StringCollection canonicalMediaNameList = validator.GetCanonicalMediaNameList(plotSettings);
					bool flag = false;
					int i;
					for (i = 0; i < canonicalMediaNameList.Count; i++)
					{
						if (canonicalMediaNameList[i].ToLower().Contains("iso_expand_a4_(210.00_x_297.00_mm)"))
						{
							flag = true;
							break;
						}
					}
					if (flag)
					{
						validator.SetPlotConfigurationName(plotSettings, strPrinter, canonicalMediaNameList[i]);
					}
					else
					{
						Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Printer does not support A4 Paper.");
						// Without A4 the method returns null, which Plot reports as 1.
						return null;
					}
				}
				else
				{
					validator.SetPlotConfigurationName(plotSettings, strPrinter, null);
					StringCollection canonicalMediaNameList2 = validator.GetCanonicalMediaNameList(plotSettings);
					bool flag2 = false;
					int i;
					for (i = 0; i < canonicalMediaNameList2.Count; i++)
					{
						if (canonicalMediaNameList2[i].ToLower().Contains("iso_expand_a3"))
						{
							flag2 = true;
							break;
						}
					}
					if (flag2)
					{
						validator.SetPlotConfigurationName(plotSettings, strPrinter, canonicalMediaNameList2[i]);
					}
					else
					{
						// Without A3 the alert is shown, but the plot continues with the device's
						// default media.
						Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Printer does not support A3 Paper.");
					}
				}
				plotInfo.OverrideSettings = plotSettings;
				PlotInfoValidator plotInfoValidator = new PlotInfoValidator();
				// Matching is enabled so the validator may pick the closest media the device
				// supports.
				plotInfoValidator.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
				plotInfoValidator.Validate(plotInfo);
				return plotInfo;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int Plot(Extents2d exArea, string strPrinter, int iSize, string plotfile)
		{
			PlotConfigInfoCollection devices = PlotConfigManager.Devices;
			foreach (PlotConfigInfo item in devices)
			{
				string deviceName = item.DeviceName;
				// The last device containing PDF, and not DWG, replaces the printer argument; with
				// none, the argument is kept.
				if (deviceName.ToUpper().Contains("PDF") && !deviceName.ToUpper().Contains("DWG"))
				{
					strPrinter = deviceName;
				}
			}
			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			PlotInfo plotInfo = CreatePlotInfo(mdiActiveDocument, exArea, strPrinter, iSize);
			if (plotInfo == null)
			{
				return 1;
			}
			// Foreground plotting so the plot finishes before this method returns; the user's
			// setting is put back afterwards.
			object backgroundPlot = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BACKGROUNDPLOT");
			Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("BACKGROUNDPLOT", 0);
			try
			{
				// If a plot is already running, nothing is plotted.
				if (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting)
				{
					using (PlotEngine plotEngine = PlotFactory.CreatePublishEngine())
					{
						using PlotProgressDialog plotProgressDialog = new PlotProgressDialog(true, 1, true);
						plotProgressDialog.OnBeginPlot();
						plotProgressDialog.IsVisible = true;
						plotEngine.BeginPlot(plotProgressDialog, null);
						// The engine calls must stay in this nested begin and end order; here the
						// document is sent to plotfile.
						plotEngine.BeginDocument(plotInfo, mdiActiveDocument.Name, null, 1, true, plotfile);
						PlotPageInfo plotPageInfo = new PlotPageInfo();
						plotEngine.BeginPage(plotPageInfo, plotInfo, true, null);
						plotEngine.BeginGenerateGraphics(null);
						plotEngine.EndGenerateGraphics(null);
						plotEngine.EndPage(null);
						plotProgressDialog.OnEndSheet();
						plotEngine.EndDocument(null);
						plotProgressDialog.OnEndPlot();
						plotEngine.EndPlot(null);
					}
				}
			}
			catch (Autodesk.AutoCAD.Runtime.Exception ex)
			{
				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.ToString());
			}
			finally
			{
				Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("BACKGROUNDPLOT", backgroundPlot);
			}
			return 0;
		}
	}
}
