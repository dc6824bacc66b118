/*
 * Exercises IfaceControl the way a host and its page would: xUnit gives each test a fresh control
 * loaded with three XML documents, then the test sets options or handlers and sends page commands.
 * A command travels as a faked Navigating event on the control's private WebBrowser, and the
 * control writes its answer to a shared log file. Send reads back only answers added since its own
 * call, so earlier sends and tests do not leak in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IfaceControlLib;
using Xunit;

namespace IfaceControlLib.Tests
{
	/// <summary>
	/// Drives IfaceControl as a host and its page do: the host loads XML and sets options, and the
	/// page's commands arrive as navigations of the inner WebBrowser, whose answers are logged.
	/// </summary>
	public class IfaceControlTests : IDisposable
	{
		private const string ConfigXml = "<root><terminal><interface show_title_screen=\"1\"/></terminal><dirs><interface skin_name=\"blue\"/></dirs></root>";
		/// <summary>
		/// The menu lists operator 3, which the operators list lacks, so the menu filter has
		/// something to drop.
		/// </summary>
		private const string OperatorsXml = "<root><operators><operator id=\"1\"/><operator id=\"2\"/></operators>"
			+ "<menu><group><operator_id id=\"1\"/><operator_id id=\"2\"/><operator_id id=\"3\"/></group></menu></root>";
		private const string CapaNumXml = "<root><operator><info id=\"1\"/></operator><operator><info id=\"3\"/></operator><operator><info id=\"5\"/></operator></root>";

		private const string ResultPrefix = "CmdResult: {";
		private static readonly string LogPath = Path.Combine(Environment.CurrentDirectory, "IfaceControl.log");
		private readonly IfaceControl control = new IfaceControl();

		public IfaceControlTests()
		{
			control.setConfigXml(ConfigXml);
			control.setOperatorsXml(OperatorsXml);
			control.setCapaNumXml(CapaNumXml);
		}

		public void Dispose()
		{
			control.Dispose();
		}

		/// <summary>
		/// Raises the inner WebBrowser's Navigating event for "iface:" + request and returns the
		/// logged CmdResult, or null when none was logged.
		/// </summary>
		private string Send(string request, out bool cancelled)
		{
			int before = File.Exists(LogPath) ? File.ReadAllLines(LogPath).Length : 0;
			// IfaceWB is private and OnNavigating protected, so reflection reaches them to raise
			// the page's navigation from outside.
			WebBrowser browser = (WebBrowser)typeof(IfaceControl).GetField("IfaceWB", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
			WebBrowserNavigatingEventArgs args = new WebBrowserNavigatingEventArgs(new Uri("iface:" + request), "");
			typeof(WebBrowser).GetMethod("OnNavigating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, new object[] { args });
			cancelled = args.Cancel;
			// Takes the last CmdResult line among the new ones; a log line "CmdResult: {3}."
			// yields "3" after cutting the prefix and the closing "}.".
			string line = File.ReadAllLines(LogPath).Skip(before).LastOrDefault(l => l.StartsWith(ResultPrefix));
			return line == null ? null : line.Substring(ResultPrefix.Length, line.Length - ResultPrefix.Length - "}.".Length);
		}

		private string Send(string cmd, string xpath, string extra = "")
		{
			bool cancelled;
			// The xpath is escaped so slashes and brackets survive the query; depth and filter are
			// left empty, and extra is appended after filter=, so "&opa=7" arrives as its own
			// parameter.
			string result = Send("cmd=" + cmd + "&xpath=" + Uri.EscapeDataString(xpath) + "&depth=&filter=" + extra, out cancelled);
			// A handled command is expected to cancel the navigation.
			Assert.True(cancelled);
			return result;
		}

		[Fact]
		public void PageCommandsAreCancelledAndAnswered()
		{
			Assert.Equal("[{\"interface\":{\"_skin_name\":\"blue\"}}]", Send("cfg.get_cfg_info", "/root/dirs/interface"));
			Assert.Equal("[{\"_id\":\"1\"},{\"_id\":\"2\"}]", Send("cfg.get_operators_info", "/root/operators/operator/@id"));
			Assert.Equal("3", Send("cfg.get_capa_num_info", "count(/root/operator)"));
			Assert.Equal("'preview'", Send("get_host_type", ""));
			Assert.Equal("@", Send("cfg.unknown", "/root"));

			bool cancelled;
			// Without cmd nothing is logged and the navigation goes ahead.
			Assert.Null(Send("xpath=%2Froot", out cancelled));
			Assert.False(cancelled);
		}

		[Fact]
		public void OperatorXmlComesFromHostOnceOrFromOperatorsXml()
		{
			Dictionary<string, int> asked = new Dictionary<string, int>();
			control.OnLoadOperatorXML += (sender, args) =>
			{
				asked[args.operatorId] = asked.ContainsKey(args.operatorId) ? asked[args.operatorId] + 1 : 1;
				return "<root><name>op" + args.operatorId + "</name></root>";
			};

			// The second request for operator 7 is served without asking the host again, as the
			// counts below check.
			Assert.Equal("[{\"name\":{\"__value\":\"op7\"}}]", Send("cfg.get_operators_info", "/root/name", "&opa=7"));
			Assert.Equal("[{\"name\":{\"__value\":\"op7\"}}]", Send("cfg.get_operators_info", "/root/name", "&opa=7"));
			Assert.Equal("[{\"name\":{\"__value\":\"op8\"}}]", Send("cfg.get_operators_info", "/root/name", "&opa=8"));
			Assert.Equal(1, asked["7"]);
			Assert.Equal(1, asked["8"]);

			// With OperatorsOnly the answer comes from the loaded operators XML, counting its two
			// operators, and the host is not asked for 9.
			control.OperatorsOnly = true;
			Assert.Equal("2", Send("cfg.get_operators_info", "count(/root/operators/operator)", "&opa=9"));
			Assert.False(asked.ContainsKey("9"));
		}

		[Fact]
		public void IfaceRefreshFiltersMenuAndCapaNum()
		{
			control.MenuFilterEnabled = true;
			control.CapaNumFilterEnabled = true;
			control.IfaceRefresh();

			// After refresh the menu keeps ids 1 and 2, dropping 3 which has no operator; the
			// CapaNum list keeps only info 1 of 1, 3 and 5, where count() gave 3 before.
			Assert.Equal("[{\"_id\":\"1\"},{\"_id\":\"2\"}]", Send("cfg.get_operators_info", "/root/menu//operator_id/@id"));
			Assert.Equal("[{\"_id\":\"1\"}]", Send("cfg.get_capa_num_info", "/root/operator/info/@id"));
		}

		[Fact]
		public void ConfigurationChangesShowInAnswers()
		{
			control.setShowTitleScreen(false);
			control.setSkinName("red");

			Assert.Equal("[{\"_show_title_screen\":\"0\"}]", Send("cfg.get_cfg_info", "/root/terminal/interface/@show_title_screen"));
			Assert.Equal("[{\"_skin_name\":\"red\"}]", Send("cfg.get_cfg_info", "/root/dirs/interface/@skin_name"));
		}

		[Fact]
		public void PageEventsReachHost()
		{
			rightClickArgs click = null;
			IfaceNavigatedArgs navigated = null;
			control.OnRightClick += (sender, args) => click = args;
			control.IfaceNavigated += (sender, args) => navigated = args;

			// The second argument lands in height and the third in width.
			control.receiveImageDetails("img", 10, 20);
			control.ifaceNavigated("element");

			Assert.Equal("img", click.name);
			Assert.Equal(10, click.height);
			Assert.Equal(20, click.width);
			Assert.Equal("element", navigated.currentElementData);
		}

		[Fact]
		public void LeftClickBeforePageLoadsDoesNotThrow()
		{
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0);
			// Passes if no exception is thrown when the mouse goes down and up before any page has
			// loaded.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { click });
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { click });
		}
	}
}
