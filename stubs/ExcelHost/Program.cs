// Stand-in of Excel and of the VSTO runtime (stubs/ExcelHost), the host's part and no more:
//   ExcelHost.exe ADDIN.dll [SHEET.csv]
// opens a workbook (from the CSV when given), creates the add-in class marked [StartupObject] as VSTO
// does, starts it, creates its ribbons and raises their Load, and shows one window: the ribbon's
// controls on top, the active sheet as an editable grid below.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace ExcelHost
{
    public class AddInHost : IServiceProvider
    {
        public readonly ExcelApplication Application;
        public AddInBase AddIn { get; private set; }
        public List<RibbonBase> Ribbons { get; private set; }

        public AddInHost(ExcelApplication application)
        {
            Application = application;
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(Microsoft.Office.Interop.Excel.Application) ? Application : null;
        }

        /// <summary>Creates the add-in class marked [StartupObject], starts it and creates its ribbons.</summary>
        public AddInBase Start(Assembly addInAssembly)
        {
            // as VSTO gives an add-in its own folder, assemblies are also looked for beside the add-in
            string folder = Path.GetDirectoryName(addInAssembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Type type = addInAssembly.GetTypes().First(t => t.GetCustomAttributes(typeof(StartupObjectAttribute), false).Length > 0);
            AddIn = (AddInBase)Activator.CreateInstance(type, new Microsoft.Office.Tools.Excel.ApplicationFactory(), this);
            AddIn.Start();
            Ribbons = AddIn.CreateRibbons();
            return AddIn;
        }

        public void Stop()
        {
            AddIn.Stop();
        }

        /// <summary>Reads a CSV file (comma or semicolon separated, "quoted" fields) into the sheet as typed input.</summary>
        public static void LoadCsv(ExcelWorksheet sheet, string path)
        {
            // Excel keeps a line break inside a quoted field in one cell; here the lines are split
            // first, so such a field falls into two rows.
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            char separator = lines.Length > 0 && lines[0].Count(c => c == ';') > lines[0].Count(c => c == ',') ? ';' : ',';
            for (int row = 0; row < lines.Length; row++)
            {
                int column = 1;
                StringBuilder field = new StringBuilder();
                bool quoted = false;
                string line = lines[row] + separator;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = !quoted;
                    else if (c == separator && !quoted) { sheet.SetValue(row + 1, column++, field.ToString()); field.Clear(); }
                    else field.Append(c);
                }
            }
        }
    }

    public class HostWindow : Form
    {
        private readonly ExcelWorksheet sheet;
        private readonly DataGridView grid = new DataGridView();

        public HostWindow(AddInHost host)
        {
            sheet = host.Application.Workbook.Sheet;
            Text = "Excel stand-in";
            Size = new Size(1200, 800);
            FlowLayoutPanel ribbonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true };
            // Excel shows one tab's groups at a time; here the groups of every tab that has groups
            // are stacked at once, each box titled with its tab and group labels.
            foreach (RibbonTab tab in host.Ribbons.SelectMany(r => r.Tabs).Where(t => t.Groups.Count > 0))
            {
                foreach (RibbonGroup group in tab.Groups)
                {
                    GroupBox box = new GroupBox { Text = tab.Label + ": " + group.Label, AutoSize = true, MinimumSize = new Size(1170, 0) };
                    FlowLayoutPanel items = new FlowLayoutPanel { Location = new Point(6, 20), AutoSize = true, WrapContents = true, MaximumSize = new Size(1150, 0) };
                    box.Controls.Add(items);
                    group.Changed += (s, e) => OnUi(() => box.Text = tab.Label + ": " + group.Label);
                    foreach (RibbonControl control in group.Items) items.Controls.Add(ControlFor(control));
                    ribbonPanel.Controls.Add(box);
                }
            }
            grid.Dock = DockStyle.Fill;
            grid.VirtualMode = true;
            // Only 30 columns and 300 rows are shown, where Excel shows 16,384 columns and
            // 1,048,576 rows.
            grid.ColumnCount = 30;
            grid.RowCount = 300;
            grid.AllowUserToAddRows = false;
            for (int c = 0; c < grid.ColumnCount; c++) grid.Columns[c].HeaderText = ExcelWorksheet.ColumnName(c + 1);
            grid.CellValueNeeded += (s, e) => e.Value = Show(sheet.GetValue(e.RowIndex + 1, e.ColumnIndex + 1));
            grid.CellValuePushed += (s, e) => sheet.SetValue(e.RowIndex + 1, e.ColumnIndex + 1, Convert.ToString(e.Value));
            grid.CellToolTipTextNeeded += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0) e.ToolTipText = sheet.GetComment(e.RowIndex + 1, e.ColumnIndex + 1) ?? ""; };
            grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), grid.Font, e.RowBounds.Location + new Size(8, 4), Color.Gray);
            grid.CellFormatting += (s, e) =>
            {
                object color = sheet.GetFormat(e.RowIndex + 1, e.ColumnIndex + 1, "Color");
                if (color != null) e.CellStyle.BackColor = ColorTranslator.FromOle(Convert.ToInt32(color));
                if (Equals(sheet.GetFormat(e.RowIndex + 1, e.ColumnIndex + 1, "Bold"), true)) e.CellStyle.Font = new Font(grid.Font, FontStyle.Bold);
                if (sheet.GetComment(e.RowIndex + 1, e.ColumnIndex + 1) != null) e.CellStyle.ForeColor = Color.DarkRed;
            };
            Controls.Add(grid);
            Controls.Add(ribbonPanel);
            // Excel redraws a changed cell at once; here the add-in's changes appear within half a
            // second, and not while a cell is being edited.
            Timer refresh = new Timer { Interval = 500 };
            refresh.Tick += (s, e) => { if (!grid.IsCurrentCellInEditMode) grid.Invalidate(); };
            refresh.Start();
            FormClosed += (s, e) => host.Stop();
        }

        private static string Show(object value)
        {
            // Dates always show as year-month-day with 24-hour time, whatever the cell's number
            // format, unlike Excel, which formats them by it.
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void OnUi(Action action)
        {
            if (!IsHandleCreated) action();
            else if (InvokeRequired) BeginInvoke(action);
            else action();
        }

        private Control ControlFor(RibbonControl control)
        {
            RibbonDropDown dropDown = control as RibbonDropDown;
            if (dropDown != null)
            {
                Label label = new Label { Text = control.Label, AutoSize = true, Margin = new Padding(3, 8, 0, 0) };
                ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
                bool filling = false;
                Action update = () =>
                {
                    filling = true;
                    box.Items.Clear();
                    box.Items.AddRange(dropDown.Items.ToArray());
                    box.SelectedItem = dropDown.SelectedItem;
                    box.Enabled = dropDown.Enabled;
                    filling = false;
                };
                update();
                dropDown.Changed += (s, e) => OnUi(update);
                box.SelectionChangeCommitted += (s, e) => { if (!filling) dropDown.Choose((RibbonDropDownItem)box.SelectedItem); };
                FlowLayoutPanel pair = new FlowLayoutPanel { AutoSize = true };
                pair.Controls.Add(label);
                pair.Controls.Add(box);
                return pair;
            }
            RibbonButton button = control as RibbonButton;
            if (button != null)
            {
                // Only Label, Enabled and ScreenTip are shown; Image, ShowImage and ControlSize
                // are kept but never drawn, unlike Excel.
                Button b = new Button { Text = button.Label, AutoSize = true, Enabled = button.Enabled };
                new ToolTip().SetToolTip(b, button.ScreenTip);
                button.Changed += (s, e) => OnUi(() => { b.Text = button.Label; b.Enabled = button.Enabled; });
                b.Click += (s, e) => button.PerformClick();
                return b;
            }
            return new Label { Text = "|", AutoSize = true, ForeColor = Color.Gray, Margin = new Padding(3, 8, 3, 0) };
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ExcelHost.exe ADDIN.dll [SHEET.csv]");
                Environment.Exit(2);
            }
            ExcelApplication application = new ExcelApplication();
            if (args.Length > 1) AddInHost.LoadCsv(application.Workbook.Sheet, args[1]);
            AddInHost host = new AddInHost(application);
            host.Start(Assembly.LoadFrom(Path.GetFullPath(args[0])));
            System.Windows.Forms.Application.Run(new HostWindow(host));
        }
    }
}
