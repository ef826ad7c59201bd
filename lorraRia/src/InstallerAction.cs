/*
 * Installer hooks run by the installation framework, which finds the class through its
 * RunInstaller attribute. Commit derives the DLL and executable paths from the installed
 * assembly's folder and registers the mail-client registry entries. Rollback and Uninstall remove
 * those entries, and Uninstall also deletes license files from the common application data folder.
 * Every override first shows a message box when the static debug flag is set, then calls the base
 * implementation so the framework's own processing and events still run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using lorraRia.Helper;
using Microsoft.Win32;

namespace lorraRia {
  [RunInstaller(true)]
  public  class InstallerAction : Installer {
    /// <summary>
    /// Stays false here, which suppresses every trace message box; setting it to true shows the
    /// order in which the installer phases run.
    /// </summary>
    static bool _ShowDebugMsgBoxes = false;
    /// <summary>
    /// File names deleted on uninstall, resolved against a vendor folder under common application
    /// data.
    /// </summary>
    private List<string> m_LicFileNames = new List<string>() { "belsavelMAPI.lic" };
    private System.ComponentModel.IContainer components;
    public InstallerAction() {
      InitializeComponent();
    }
    public override void Install(IDictionary stateSaver) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("Install");
      }
      base.Install(stateSaver);
    }

    public override void Commit(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("Commit");
      }

      // "assemblypath" is the full path of this installer assembly; the DLL and executable are
      // expected beside it, so C:\App\lorraRia.dll gives C:\App\BelsavelMAPIDLL.dll.
      string assemblyDir = System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]);

      string mapiDllPath = System.IO.Path.Combine(assemblyDir, "BelsavelMAPIDLL.dll");
      string mapiExePath = System.IO.Path.Combine(assemblyDir, "briveZa.exe");

      // If registration throws, base.Commit is not reached and the exception propagates to the
      // installer.
      RegistryHelper.AddBelsavelMAPIEntrysToHKLM(mapiDllPath, mapiExePath);
      base.Commit(savedState);
    }


    public override void Rollback(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("Rollback");
      }

      // Removal skips keys that do not exist, so rollback also works when Commit never wrote
      // anything.
      RegistryHelper.RemoveBelsavelMAPIEntrysFromHKLM();

      base.Rollback(savedState);
    }


    public override void Uninstall(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("Uninstall");
      }
      RegistryHelper.RemoveBelsavelMAPIEntrysFromHKLM();
      // The finally makes base.Uninstall run even if building the license path or the loop throws.
      try {
        //delete lic file if they exist
        String LicenseFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Northwind Labs\\";
        foreach(string licFile in m_LicFileNames) {
          try {
            // Each delete is wrapped separately, so a failure on one file is swallowed and the
            // rest are still attempted.
            File.Delete(Path.Combine(LicenseFilesPath, licFile));
          } catch {
            //ignore exception
          }

        }
      } finally {
        base.Uninstall(savedState);
      }

    }

    /// <summary>
    /// This and the following Before, After and Commit hooks only add the optional trace, then call
    /// the base method so the matching installer events are still raised.
    /// </summary>
    protected override void OnAfterInstall(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnAfterInstall");
      }

      base.OnAfterInstall(savedState);
    }

    protected override void OnAfterRollback(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnAfterRollback");
      }

      base.OnAfterRollback(savedState);
    }

    protected override void OnAfterUninstall(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnAfterUninstall");
      }

      base.OnAfterUninstall(savedState);
    }

    protected override void OnBeforeInstall(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnBeforeInstall");
      }

      base.OnBeforeInstall(savedState);
    }

    protected override void OnBeforeRollback(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnBeforeRollback");
      }

      base.OnBeforeRollback(savedState);
    }

    protected override void OnBeforeUninstall(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnBeforeUninstall");
      }

      base.OnBeforeUninstall(savedState);
    }

    protected override void OnCommitted(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnCommitted");
      }

      base.OnCommitted(savedState);
    }

    protected override void OnCommitting(IDictionary savedState) {
      if(_ShowDebugMsgBoxes) {
        MessageBox.Show("OnCommitting");
      }

      base.OnCommitting(savedState);
    }
    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // components is created in InitializeComponent and is released only on explicit disposal,
      // not during finalization.
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }

    #endregion
  }
}
