/*
 * Boots the add-in a single time per test process through a static AddInHost and gives tests
 * shortcuts around it. Reset returns settings, sheet, ribbon lists, buttons and log to a known
 * state aimed at a TestServer. Value and Comment read cells by address, and Get, Call and Click
 * reach non-public members by reflection. Sheet dereferences the host, so Start or Reset must run
 * first.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using ExcelHost;
using PelvevelExcelTools;

namespace PelvevelTests
{
    /// <summary>Starts the add-in once, the way ExcelHost does, and resets its state for each test.</summary>
    internal static class AddIn
    {
        /// <summary>
        /// Null until the first Start; every later Start reuses it, so add-in state carries from
        /// test to test unless Reset clears it.
        /// </summary>
        private static AddInHost host;

        public static PelvevelExcelAddIn Start()
        {
            if (host == null)
            {
                PelvevelExcelTools.Properties.Settings.Default.Reset();
                host = new AddInHost(new ExcelApplication());
                host.Start(typeof(PelvevelExcelAddIn).Assembly);
            }
            return Globals.PelvevelExcelAddIn;
        }

        public static PelvevelExcelRibbon Ribbon { get { return Globals.Ribbons.PelvevelExcelRibbon; } }

        public static ExcelWorksheet Sheet { get { return host.Application.Workbook.Sheet; } }

        /// <summary>A fresh sheet, default settings pointing at the server, empty lists and log.</summary>
        public static PelvevelExcelAddIn Reset(TestServer server, string password = "pw")
        {
            PelvevelExcelAddIn addIn = Start();
            PelvevelExcelTools.Properties.Settings.Default.Reset();
            PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_URL = server.Url();
            PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_UID = "tester";
            addIn.TempPWD = password;
            // A new worksheet object replaces the old one, so cells, comments and formats from the
            // previous test are gone.
            host.Application.Workbook.Sheet = new ExcelWorksheet();
            Ribbon.TemplateSelect.Items.Clear();
            Ribbon.FolderSelect.Items.Clear();
            addIn.SetActionButtonState(false);
            addIn.SetConnectionButtonState(true);
            addIn.ShowLog = false;
            if (addIn.actionForm != null) addIn.actionForm.LogBox.Clear();
            return addIn;
        }

        /// <summary>
        /// Throws NullReferenceException while actionForm is still null, so read it only after the
        /// add-in has opened that form.
        /// </summary>
        public static string Log { get { return Globals.PelvevelExcelAddIn.actionForm.LogBox.Text; } }

        public static object Value(string address)
        {
            return Sheet.Resolve(address).Value;
        }

        public static string Comment(string address)
        {
            ExcelRange cell = Sheet.Resolve(address);
            return Sheet.GetComment(cell.Row, cell.Column);
        }

        public static void Choose(Microsoft.Office.Tools.Ribbon.RibbonDropDown dropDown, string label)
        {
            foreach (var item in dropDown.Items)
            {
                // Labels are trimmed because nested folders carry leading spaces, so "Servers"
                // matches the item shown as "   Servers". The first match wins, and no match
                // throws ArgumentException.
                if (item.Label.Trim() == label) { dropDown.Choose(item); return; }
            }
            throw new ArgumentException("No item " + label);
        }

        public static BackgroundWorker Worker(bool cancelled)
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // CancelAsync on a worker that is not running only sets CancellationPending, so
            // Worker(true) lets upload code meet a pending cancel on the test thread without
            // starting a background thread.
            if (cancelled) worker.CancelAsync();
            return worker;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps the invoked method's exception, and rethrowing the inner one
                // lets tests assert on its own type, though its stack trace now starts here.
                throw ex.InnerException;
            }
        }

        /// <summary>Calls a form's or the ribbon's event handler as a click does.</summary>
        public static void Click(object target, string handler)
        {
            // The target is passed as sender. Ribbon handlers get null for their event arguments,
            // form handlers EventArgs.Empty.
            Call(target, handler, target, target is PelvevelExcelRibbon ? (object)null : EventArgs.Empty);
        }
    }
}
