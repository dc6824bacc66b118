/*
 * Hosts an HTML interface in an embedded WebBrowser and serves it XML data through a URL-based
 * request protocol. The host loads three XML documents through the set*Xml methods, sets the
 * filter flags, then calls IfaceRefresh, which navigates to the interface file and filters the
 * loaded readers. Page script asks for data by navigating to a URL with a "cmd" parameter;
 * IfaceWB_Navigating cancels that navigation, answers from the matching reader and passes the
 * result to a script function named in the request. Script can also call receiveImageDetails and
 * ifaceNavigated directly, because the control is ComVisible and set as ObjectForScripting; these
 * calls raise the matching events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Xml;
using System.Web;

namespace IfaceControlLib
{
    [ComVisible(true)]
    public partial class IfaceControl : System.Windows.Forms.UserControl
    {
        private XmlXPathReader configReader = new XmlXPathReader();
        private XmlXPathReader operatorsReader = new XmlXPathReader();
        private XmlXPathReader capanumReader = new XmlXPathReader();
        /// <summary>
        /// Resolved against the current directory when the control is built. Only IfaceRefresh
        /// navigates to it.
        /// </summary>
        private string mIfaceFN = System.IO.Path.Combine(Environment.CurrentDirectory, "interface/main.html");
        private bool mMenuFilter = false;
        private bool mCapaNumFilter = false;
        /// <summary>
        /// When true, cfg.get_operators_info ignores any "opa" parameter and always answers from
        /// operatorsReader.
        /// </summary>
        private bool mOperatorsOnly = false;

        public IfaceControl()
        {
            InitializeComponent();
            Refresh();
            // Lets page script reach this control's public members. This depends on the class
            // being ComVisible.
            this.IfaceWB.ObjectForScripting = this;
        }

        public void SetIfaceFN(string value)
        {
            mIfaceFN = value;
            // Invalidate only repaints the control. The new file is not loaded until IfaceRefresh
            // navigates to it.
            Invalidate();
        }

        public string GetIfaceFN()
        {
            return mIfaceFN;
        }

        public bool MenuFilterEnabled
        {
            set
            {
                mMenuFilter = value;
            }
            get
            {
                return mMenuFilter;
            }
        }

        public bool CapaNumFilterEnabled
        {
            set
            {
                mCapaNumFilter = value;
            }
            get
            {
                return mCapaNumFilter;
            }
        }

        public bool OperatorsOnly
        {
            set
            {
                mOperatorsOnly = value;
            }
            get
            {
                return mOperatorsOnly;
            }
        }

        public void setConfigXml(String XmlData)
        {
            configReader.LoadXml(XmlData);
        }
        
        public void setOperatorsXml(String XmlData)
        {
            operatorsReader.LoadXml(XmlData);
        }

        public void setCapaNumXml(String XmlData)
        {
            capanumReader.LoadXml(XmlData);
        }

        private void LogMessageToFile(string msg)
        {
            // Appends one line per call to IfaceControl.log in the current directory. The file is
            // created if it does not exist.
            System.IO.File.AppendAllText(System.IO.Path.Combine(Environment.CurrentDirectory, "IfaceControl.log"), msg + Environment.NewLine);
        }

        public void IfaceRefresh()
        {
            // Navigate returns before the page has loaded. The filters below change the XML
            // readers, not the page, and the page reads that data later through cmd requests. If
            // both filters are on, the menu filter runs first, and DoFilterCapaNum then reads menu
            // ids from the same operatorsReader.
            this.IfaceWB.Navigate(mIfaceFN);
            if (this.MenuFilterEnabled == true)
            {
                DoFilterMenu();
            }

            if (this.CapaNumFilterEnabled == true)
            {
                DoFilterCapaNum();
            }
        }

        public void setShowTitleScreen(bool showTitleScreen)
        {
            // Sets every matching show_title_screen attribute to "1" or "0" in the loaded config.
            // If nothing matches, nothing changes.
            XmlNodeList xnl = configReader.SelectNodes(@"/root/terminal/interface/@show_title_screen");
            if (xnl == null)
            {
                return;
            }

            for (int i = 0; i < xnl.Count; ++i)
            {
                XmlNode xn = xnl.Item(i);
                xn.Value = ((showTitleScreen == true) ? "1" : "0");
            }
        }

        public void setSkinName(string skinName)
        {
            XmlNodeList xnl = configReader.SelectNodes(@"/root/dirs/interface/@skin_name");
            if (xnl == null)
            {
                return;
            }

            for (int i = 0; i < xnl.Count; ++i)
            {
                XmlNode xn = xnl.Item(i);
                xn.Value = skinName;
            }
        }

        private void DoFilterCapaNum()
        {
            Dictionary<string, int> OpaLst = new Dictionary<string, int>();
            XmlNodeList opaNodes = operatorsReader.SelectNodes(@"/root/menu//operator_id/@id");
            if (opaNodes != null)
            {
                for (int i = 0; i < opaNodes.Count; ++i)
                {
                    XmlNode xn = opaNodes.Item(i);
                    OpaLst[xn.Value] = 1;
                }
            }

            string xpath = @"/root/operator[";

            IEnumerator<KeyValuePair<string, int>> opaLstEnumerator = OpaLst.GetEnumerator();
            // firstIt keeps " and " out of the predicate before its first term.
            bool firstIt = true;
            do
            {
                xpath += ((firstIt == true) ? "" : " and ") +
                    @"info/@id!=""" + opaLstEnumerator.Current.Key + @"""";
                firstIt = false;
            } while (opaLstEnumerator.MoveNext());

            xpath += @"]";
            capanumReader.filterXML(xpath);
        }

        private void DoFilterMenu()
        {
            Dictionary<string, int> OpaLst = new Dictionary<string, int>();
            XmlNodeList opaNodes = operatorsReader.SelectNodes(@"/root/operators/operator/@id");
            if (opaNodes != null)
            {
                for (int i = 0; i < opaNodes.Count; ++i)
                {
                    XmlNode xn = opaNodes.Item(i);
                    OpaLst[xn.Value] = 1;
                }
            }

            string xpath = @"/root/menu//operator_id[";

            IEnumerator<KeyValuePair<string, int>> opaLstEnumerator = OpaLst.GetEnumerator();
            bool firstIt = true;
            do
            {
                xpath += ((firstIt == true) ? "" : " and ") +
                    @"@id!=""" + opaLstEnumerator.Current.Key + @"""";
                firstIt = false;
            } while (opaLstEnumerator.MoveNext());

            xpath += @"]";
            operatorsReader.filterXML(xpath);
        }


        public event rightClick OnRightClick;
        /// <summary>
        /// Called from page script. It packs the image name and size into rightClickArgs and raises
        /// OnRightClick only if a handler is attached.
        /// </summary>
        public void receiveImageDetails(string name, int height, int width)
        {
            rightClickArgs rca = new rightClickArgs();
            rca.height = height;
            rca.width = width;
            rca.name = name;
            if (OnRightClick != null)
                 OnRightClick(this, rca);
        }

        /// <summary>
        /// The designer file forwards load requests from OperatorsXPathReaders to this event and
        /// passes back the handler's string, or "" when no handler is attached. This is how
        /// per-operator readers get their XML from the host.
        /// </summary>
        public event loadOperatorXML OnLoadOperatorXML;

        private void IfaceWB_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // AbsolutePath holds no query string or fragment, so request parameters must be
            // encoded in the decoded path that paramsList parses.
            string sUrl = HttpUtility.UrlDecode(e.Url.AbsolutePath);
            LogMessageToFile("Navigating to: " + sUrl);

            paramsList pl = new paramsList(sUrl);

            if (pl.has("cmd"))
            {
                // A cmd request is cancelled so the current page stays loaded. URLs without cmd
                // navigate normally.
                e.Cancel = true;
                string cmd_name = pl.getValue("cmd");

                // "@" is what the page receives when no case below matches.
                string handlerJSonResult = "@";

                // For extern_cmd, the real request is the return value of the page function named
                // by get_func_name; that value is parsed and replaces pl. If the function returns
                // null, pl still says extern_cmd, no case matches, and the result stays "@".
                if (cmd_name == "extern_cmd" && pl.has("get_func_name"))
                {
                    if (IfaceWB.Document != null)
                    {
                        object inv_res = IfaceWB.Document.InvokeScript(pl.getValue("get_func_name"));
                        LogMessageToFile("res: {" + inv_res + "}.");

                        if (inv_res != null)
                            pl = new paramsList(inv_res.ToString());
                    }
                }

                if (pl.has("cmd"))
                {
                    cmd_name = pl.getValue("cmd");

                    switch (cmd_name)
                    {
                        case "cfg.get_operators_info":
                            if (pl.has("opa"))
                            {
                                // In the default mode the "opa" value chooses a per-operator
                                // reader from OperatorsXPathReaders. OperatorsOnly switches back
                                // to the single operators document.
                                if (mOperatorsOnly == false)
                                {
                                    LogMessageToFile("xxx: {" + OperatorsXPathReaders[pl.getValue("opa")].GetHashCode() + "}.");

                                    handlerJSonResult = OperatorsXPathReaders[pl.getValue("opa")].getJSONString(pl.getValue("xpath"), pl.getValue("depth"), pl.getValue("filter"));
                                }
                                else
                                    handlerJSonResult = operatorsReader.getJSONString(pl.getValue("xpath"), pl.getValue("depth"), pl.getValue("filter"));
                            }
                            else
                                handlerJSonResult = operatorsReader.getJSONString(pl.getValue("xpath"), pl.getValue("depth"), pl.getValue("filter"));
                            break;
                        case "cfg.get_cfg_info":
                            handlerJSonResult = configReader.getJSONString(pl.getValue("xpath"), pl.getValue("depth"), pl.getValue("filter"));
                            break;
                        case "cfg.get_capa_num_info":
                            handlerJSonResult = capanumReader.getJSONString(pl.getValue("xpath"), pl.getValue("depth"), pl.getValue("filter"));
                            break;
                        case "get_host_type":
                            // Quoted so the page receives it as a script string literal.
                            handlerJSonResult = "'preview'";
                            break;
                    }

                    LogMessageToFile("CmdResult: {" + handlerJSonResult + "}.");

                    // A result is returned only when ret_func_name is given. That function
                    // receives the raw request data and the result with each doubled backslash
                    // collapsed, so a\\b arrives as a\b.
                    if (pl.has("ret_func_name"))
                    {
                        object[] invParams = new object[2];
                        invParams[0] = pl.rawData;
                        invParams[1] = handlerJSonResult.Replace(@"\\", @"\");
                        if (IfaceWB.Document != null)
                        {
                            LogMessageToFile("InvokeScript: {" + invParams[0] + "}, {" + invParams[1] + "}.");
                            IfaceWB.Document.InvokeScript(pl.getValue("ret_func_name"), invParams);
                        }
                    }
                }                   
            }
        }

        /// <summary>
        /// Only the left button is forwarded; other buttons are just logged. lparam packs the
        /// position as X*256+Y, so X=10, Y=5 gives 2565, and it is sent with msg as strings to the
        /// page's CQ_ME function.
        /// </summary>
        private void IfaceControl_MouseDown(object sender, MouseEventArgs e)
        {
            LogMessageToFile("IfaceControl_MouseDown: {" + e.ToString() + "}.");

            switch (e.Button)
            {
                case MouseButtons.Left:
                    int msg = 0x0201;
                    int lparam = (e.X * 256 + e.Y);
                    if (this.IfaceWB.Document != null)
                        this.IfaceWB.Document.InvokeScript("CQ_ME", new object[] { lparam.ToString(), msg.ToString() });
                    break;
            }
        }

        private void IfaceControl_MouseUp(object sender, MouseEventArgs e)
        {
            LogMessageToFile("IfaceControl_MouseUp: {" + e.ToString() + "}.");

            switch (e.Button)
            {
                case MouseButtons.Left:
                    int msg = 0x0202;
                    int lparam = (e.X * 256 + e.Y);
                    if (this.IfaceWB.Document != null)
                        this.IfaceWB.Document.InvokeScript("CQ_ME", new object[] { lparam.ToString(), msg.ToString() });
                    break;
            }
        }

        /// <summary>
        /// Runs after each completed load. It caches the document and attaches the handlers below
        /// to that document.
        /// </summary>
        private void IfaceWB_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (IfaceWB.Document != null)
            {
                htmlDoc = IfaceWB.Document;
                IfaceWB.Document.Click += new HtmlElementEventHandler(htmlDoc_Click);
                IfaceWB.Document.MouseDown += new HtmlElementEventHandler(htmlDoc_MouseDown);
                IfaceWB.Document.MouseUp += new HtmlElementEventHandler(htmlDoc_MouseUp);
                IfaceWB.Document.MouseMove += new HtmlElementEventHandler(htmlDoc_MouseMove);
                IfaceWB.Document.ContextMenuShowing += new HtmlElementEventHandler(htmlDoc_ContextMenuShowing);
            }
        }

        private void htmlDoc_ContextMenuShowing(object sender, HtmlElementEventArgs e)
        {
            // Setting ReturnValue to false stops the browser from showing its own context menu.
            e.ReturnValue = false;
        }

        private void htmlDoc_MouseMove(object sender, HtmlElementEventArgs e)
        {
        }

        private void htmlDoc_MouseUp(object sender, HtmlElementEventArgs e)
        {
            LogMessageToFile("htmlDoc_MouseUp: {" + e.MousePosition.X + " " + e.MousePosition.Y + "}.");
            // Setting ReturnValue to false cancels the browser's default handling of the event;
            // the document's mouse down and click handlers do the same.
            e.ReturnValue = false;

        }

        private void htmlDoc_MouseDown(object sender, HtmlElementEventArgs e)
        {
            LogMessageToFile("htmlDoc_MouseDown: {" + e.MousePosition.X + " " + e.MousePosition.Y + "}.");
            e.ReturnValue = false;
        }

        private void htmlDoc_Click(object sender, HtmlElementEventArgs e)
        {
            LogMessageToFile("htmlDoc_Click: {" + e.ToString() + "}.");
            e.ReturnValue = false;
        }

        private void IfaceWB_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            string sUrl = HttpUtility.UrlDecode(e.Url.AbsolutePath);
            LogMessageToFile("---Navigated to: {" + sUrl + "}.");
        }

        /// <summary>
        /// Asks the page's ifaceNavigateTo function to move to the given element. Call it only
        /// after a page has loaded, because it uses IfaceWB.Document directly.
        /// </summary>
        public void ifaceNavigateTo(string elementId)
        {
            IfaceWB.Document.InvokeScript("ifaceNavigateTo", new object[] { elementId });
        }

        public event ifaceNavigated IfaceNavigated;
        /// <summary>
        /// Called from page script after it moves to a new element. It raises IfaceNavigated with
        /// that element's data if a handler is attached.
        /// </summary>
        public void ifaceNavigated(string newElementData)
        {
            IfaceNavigatedArgs navArgs = new IfaceNavigatedArgs();
            navArgs.currentElementData = newElementData;
            if (IfaceNavigated != null)
                IfaceNavigated(this, navArgs);
        }


        private System.Windows.Forms.HtmlDocument htmlDoc;
        /// <summary>
        /// Holds the per-operator readers looked up by the "opa" value. Its load event is wired in
        /// InitializeComponent.
        /// </summary>
        private XmlXPathReaderDictionary OperatorsXPathReaders = new XmlXPathReaderDictionary();
    }
}
