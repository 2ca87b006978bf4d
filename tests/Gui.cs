using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Midafen.Tmd;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program's main window, shown as the program shows it, with its parts reached by name.
/// </summary>
public class Gui : IDisposable
{
	public static readonly string ConfigHome = NewFolder();
	public static readonly string AppData = Path.Combine(ConfigHome, "Midafen", "Tmd");
	public MainForm Form;

	static Gui()
	{
		// The histories and startup.bat go to a folder of the tests' own.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
	}

	private Gui(string[] args)
	{
		Form = new MainForm(args);
		Form.Show();
		WaitFor(() => Shell.StdIn != null, "the shell started");
	}

	/// <summary>
	/// Runs body against a new main window on a thread of its own, as MainForm names its thread.
	/// </summary>
	public static void Run(Action<Gui> body, params string[] args)
	{
		Exception error = null;
		Thread thread = new Thread(() => {
			try {
				using (Gui gui = new Gui(args)) {
					body(gui);
					if (gui.DialogError != null) throw gui.DialogError;
				}
			}
			catch (Exception e) {
				error = e;
			}
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		thread.Join();
		if (error != null) throw new Exception(error.Message, error);
	}

	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "tmd " + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static object Field(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return f.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	public static object Call(object owner, string name, params object[] args)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
				if (m.Name == name && m.GetParameters().Length == args.Length) return m.Invoke(owner, args);
			}
		}
		throw new MissingMethodException(owner.GetType().Name, name);
	}

	public T Get<T>(string name) { return (T)Field(Form, name); }
	public InputTextBox Input { get { return Get<InputTextBox>("tb_Input"); } }
	public BatchEditor Editor { get { return Get<BatchEditor>("tb_Editor"); } }
	public FolderView Tree { get { return Get<FolderView>("tv_Folders"); } }
	public Shell Shell { get { return Get<Shell>("shell"); } }
	public TextBox Output { get { return (TextBox)Get<TabPage>("tp_Output").Controls[0]; } }
	public string Selected { get { return ((FileSystemNode)Tree.SelectedNode).FSInfo.FullName.TrimEnd('/'); } }

	/// <summary>Types into the input box: the text, then the key character.</summary>
	public void Type(string text, char key)
	{
		Input.Text = text;
		Input.SelectionStart = text.Length;
		Call(Input, "OnKeyPress", new KeyPressEventArgs(key));
	}

	public void Key(Control box, Keys keys)
	{
		Call(box, "OnKeyDown", new KeyEventArgs(keys));
	}

	public void Toolbar(string button)
	{
		Call(Form, "toolBar_ButtonClick", Get<ToolBar>("toolBar"), new ToolBarButtonClickEventArgs(Get<ToolBarButton>(button)));
	}

	/// <summary>The text of the last message box answered.</summary>
	public string Message;

	public Exception DialogError;

	/// <summary>Runs act on each dialog shown over the window until it returns true.</summary>
	public void OnDialog(Func<Form, bool> act)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += (s, e) => {
			timer.Stop();
			foreach (Form f in new ArrayList(Application.OpenForms)) {
				try {
					if (f != Form && f.Visible && act(f)) return;
				}
				catch (Exception error) {
					// Closes the dialog, so the test goes on to report the error.
					DialogError = error;
					f.Close();
					return;
				}
			}
			timer.Start();
		};
		timer.Start();
	}

	/// <summary>Clicks the button named answer in the next dialog, after typing fileName, if any.</summary>
	public void Answer(string answer, string fileName = null)
	{
		OnDialog(f => {
			Button button = null;
			ComboBox name = null;
			foreach (Control c in All(f)) {
				if (c is Button && c.Text.Replace("&", "") == answer) button = (Button)c;
				if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) name = (ComboBox)c;
			}
			if (button == null) return false;
			if (fileName != null) name.Text = fileName;
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			Message = text == null ? f.Text : (string)text.GetValue(f);
			button.PerformClick();
			return true;
		});
	}

	static ArrayList All(Control parent)
	{
		ArrayList all = new ArrayList();
		foreach (Control c in parent.Controls) {
			all.Add(c);
			all.AddRange(All(c));
		}
		return all;
	}

	public void WaitFor(Func<bool> done, string what)
	{
		DateTime end = DateTime.Now.AddSeconds(30);
		while (!done() && DateTime.Now < end) {
			Application.DoEvents();
			Thread.Sleep(20);
		}
		Assert.True(done(), what + "\n--- output:\n" + Output.Text);
	}

	public void WaitForOutput(string text)
	{
		WaitFor(() => Output.Text.Contains(text), "output holds " + text);
	}

	public void Dispose()
	{
		Form.Dispose();
	}
}
