/*
 * Starts the application by running the FrmSum window.
 */
using System;
using System.Windows.Forms;

namespace kadai
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FrmSum());
		}
	}
}
