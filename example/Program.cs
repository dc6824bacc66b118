/*
 * Builds one IfaceControl, gives it configuration, operator and CapaNum XML, turns on the menu and
 * CapaNum filters, and wires its three events to console output or to an operator XML answer. It
 * then points the control at interface/main.html beside the executable and refreshes it. Finally
 * it hosts the control, filling a form, until the window closes. The XML, filter flags and
 * handlers are all set before IfaceRefresh runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IfaceControlLib;

namespace IfaceControlExample
{
    /// <summary>
    /// A host for IfaceControl: loads its XML, answers its events and shows interface/main.html.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WinForms and its WebBrowser need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            IfaceControl iface = new IfaceControl();
            iface.Dock = DockStyle.Fill;
            iface.setConfigXml("<root><terminal><interface show_title_screen=\"1\"/></terminal><dirs><interface skin_name=\"default\"/></dirs></root>");
            iface.setOperatorsXml("<root><operators><operator id=\"1\"/><operator id=\"2\"/></operators>"
                + "<menu><group><operator_id id=\"1\"/><operator_id id=\"2\"/></group></menu></root>");
            iface.setCapaNumXml("<root><operator><info id=\"1\"/></operator><operator><info id=\"2\"/></operator></root>");
            iface.MenuFilterEnabled = true;
            iface.CapaNumFilterEnabled = true;
            iface.OnLoadOperatorXML += (sender, args) => "<root><operator id=\"" + args.operatorId + "\"/></root>";
            iface.OnRightClick += (sender, args) => Console.WriteLine("Right click: " + args.name + " " + args.width + "x" + args.height);
            iface.IfaceNavigated += (sender, args) => Console.WriteLine("Navigated: " + args.currentElementData);
            iface.SetIfaceFN(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "interface", "main.html"));
            iface.IfaceRefresh();

            Form form = new Form();
            form.Text = "IfaceControl example";
            form.ClientSize = iface.Size;
            form.Controls.Add(iface);
            Application.Run(form);
        }
    }
}
