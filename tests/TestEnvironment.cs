using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zentevo.Rosebud.Client;

// The tests share the program's registry keys, the console and the X display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zentevo.Rosebud.Tests
{
	/// <summary>
	/// A temporary folder holding the shipped Default.rb, and the program's user registry keys
	/// pointing there; Dispose removes both.
	/// </summary>
	public class TestEnvironment : IDisposable
	{
		private const string RosebudKey = @"Software\ZentevoSoft\Rosebud";
		private const string MapKey = @"Software\PelviNor\Rosebud";
		private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public readonly string Folder;

		public TestEnvironment()
		{
			// Clears keys that an interrupted run left behind.
			Dispose();
			Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rosebud-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default.rb"), Path("Default.rb"));
			Set("Init.Common", "CfgPath", Folder);
		}

		public string Path(string name)
		{
			return System.IO.Path.Combine(Folder, name);
		}

		/// <summary>
		/// Writes a value to Software\ZentevoSoft\Rosebud\section in the user key.
		/// </summary>
		public void Set(string section, string name, object value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RosebudKey + @"\" + section))
				key.SetValue(name, value);
		}

		/// <summary>
		/// Writes a value to Software\PelviNor\Rosebud\Init.Common in the user key.
		/// </summary>
		public void SetMap(string name, object value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MapKey + @"\Init.Common"))
				key.SetValue(name, value);
		}

		/// <summary>
		/// An executable script that writes its arguments to a file beside it.
		/// </summary>
		public string Script(string name)
		{
			string script = Path(name);
			File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
			Process.Start("chmod", "+x " + script).WaitForExit();
			return script;
		}

		/// <summary>
		/// The arguments a script was started with, once it has written them.
		/// </summary>
		public static string ArgumentsOf(string script)
		{
			string file = script + ".args";
			for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(100);
			Thread.Sleep(100);
			return File.ReadAllText(file).Trim();
		}

		/// <summary>
		/// A client built as MainForm builds it: a form and a ListView with three columns.
		/// </summary>
		public RosebudClient Client(string profile = null, RosebudClient.InputParameterValuesDelegate input = null)
		{
			Form form = new Form();
			ListView listView = new ListView();
			listView.Columns.Add("Name");
			listView.Columns.Add("Cmd");
			listView.Columns.Add("Beschreibung");
			listView.View = View.Details;
			form.Controls.Add(listView);
			// Under Mono a ListView reports its selection only once its handle exists.
			IntPtr handle = listView.Handle;
			return new RosebudClient(form, input ?? (() => true), listView, profile);
		}

		public static ListView ListOf(RosebudClient client)
		{
			return Field<ListView>(client, "_commandListView");
		}

		public static void Select(RosebudClient client, int index)
		{
			ListView listView = ListOf(client);
			listView.SelectedItems.Clear();
			listView.Items[index].Selected = true;
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, Private).GetValue(target);
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, Private).Invoke(target, args);
		}

		/// <summary>
		/// Calls a form's own click handler, as its menu item does.
		/// </summary>
		public static void Click(object form, string handler)
		{
			Call(form, handler, form, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the control's KeyUp event, as a released key does.
		/// </summary>
		public static void KeyUp(Control control, params Keys[] keys)
		{
			MethodInfo onKeyUp = typeof(Control).GetMethod("OnKeyUp", Private);
			foreach (Keys key in keys)
				onKeyUp.Invoke(control, new object[] { new KeyEventArgs(key) });
		}

		public static Keys[] Digits(string digits)
		{
			Keys[] keys = new Keys[digits.Length];
			for (int i = 0; i < digits.Length; i++) keys[i] = Keys.D0 + (digits[i] - '0');
			return keys;
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(RosebudKey, false);
			Registry.CurrentUser.DeleteSubKeyTree(MapKey, false);
			if (Folder != null) Directory.Delete(Folder, true);
		}
	}
}
