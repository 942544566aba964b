/*
 * Migrates IIS web and FTP sites, application pools, certificates, Windows accounts, defaults and
 * NTFS rights to a target host on one worker thread, and reports each step as a grid row and in
 * `Results`. `StartWorker` starts `Run`, which calls the stages in a fixed order; each stage sets
 * its own range on the main progress bar. The stages share `migrateUsers`, which is built early
 * and read later for pool identities, group membership and the saved user list. They also share
 * `physDirs`, which `CreatePhysicalDirectories` fills for `ApplyPermissions`. `stopRequested`,
 * guarded by `syncRoot`, is set by `RequestCancel` and again when `Run` ends.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Collections.Generic;
using System.Collections;
using System.Security.AccessControl;
using ZALib;
using iemtlib;
using Microsoft.Web.Administration;
using System.Linq;

/// <summary>
/// Built with the form and options. `StartWorker` runs `Run` on a new thread, and the caller polls
/// `IsRunning` and `IsCancelRequested`. Progress bars and result-grid rows are marshalled to the UI
/// thread through Invoke. Other form members, such as counters, flags and `AddMessage`, are used
/// directly from the worker thread.
/// </summary>
internal sealed class SiteMigrator
{
	/// <summary>
	/// Matches the signature of `UpdateControl`, so that method can queue itself on the control's
	/// UI thread through Control.Invoke.
	/// </summary>
	private delegate void ControlUpdateDelegate(Control control, object[] values);

	/// <summary>
	/// Matches the signature of `AddResultRow`, which uses it the same way to re-run itself on the
	/// grid's UI thread.
	/// </summary>
	private delegate void ResultLogDelegate(DateTime time, string section, string action, string status, string message);

	/// <summary>
	/// Supplies the target connection, the `targetCounter` limits and `totalCounter` totals, the
	/// admin flags and password, the parsed defaults, the pending diagnostic messages, and the
	/// progress and result controls.
	/// </summary>
	private MigrationForm form;

	/// <summary>
	/// Holds the selections and switches the stages read: which sites, pools, certificates, groups
	/// and users to migrate, and whether existing items are updated.
	/// </summary>
	private MigrationOptions options;

	/// <summary>
	/// Lock object for `stopRequested`. `MigrateCertificates` also takes it when it appends the SSL
	/// helper's results to `Results`.
	/// </summary>
	private object syncRoot;

	/// <summary>
	/// Collects one Success-marked entry per `LogResult` call, plus results that stages add
	/// directly, such as failed folder creation, account creation and default updates.
	/// </summary>
	public List<StateResultObject> Results;

	/// <summary>
	/// Serves as both the cancel flag and the end flag. `RequestCancel` sets it while a worker
	/// exists, and `Run` sets it after its last stage, so `IsRunning` turns false both on request
	/// and on completion.
	/// </summary>
	private bool stopRequested;

	/// <summary>
	/// The thread running `Run`. It is null until `StartWorker`, and each `StartWorker` call
	/// replaces it.
	/// </summary>
	private Thread worker;

	/// <summary>
	/// Passed to the IIS helper calls and to `check_appconfig`. The 30 here is replaced by the
	/// form's value in the constructor.
	/// </summary>
	private int pageSize = 30;

	/// <summary>
	/// Users to create, reuse or save. The list starts with `form.migrateItems`. It gains
	/// default-section users in mode 0 of `ProcessDefaults`, site, pool and FTP users in
	/// `MigrateUsers`, and newly created Windows accounts in `MigrateAccounts`. Most merge steps
	/// skip names already present, compared case-insensitively.
	/// </summary>
	private List<MigrateUserItem> migrateUsers;

	/// <summary>
	/// Physical folders of web and FTP sites. `CreatePhysicalDirectories` appends them and
	/// `ApplyPermissions` walks them again. The list is never cleared, so the permission stage sees
	/// exactly the folders gathered by the earlier stage.
	/// </summary>
	private List<MigratePhysDirItem> physDirs;

	/// <summary>
	/// Only stores references and creates empty lists. No thread starts until `StartWorker`.
	/// </summary>
	public SiteMigrator(MigrationForm owner, MigrationOptions settings)
	{
		form = owner;
		options = settings;
		Results = new List<StateResultObject>();
		syncRoot = new object();
		migrateUsers = new List<MigrateUserItem>();
		physDirs = new List<MigratePhysDirItem>();
		pageSize = owner.pageSize;
		// With `worker` still null and this flag false, `IsRunning` already reports true before
		// `StartWorker` is called. `RequestCancel` cannot change that until a worker exists.
		stopRequested = false;
	}

	/// <summary>
	/// Returns true while the worker thread has not reached Stopped and no stop was recorded. With
	/// no worker yet, only the flag decides, so a new instance reads as running. For example, after
	/// `Run` sets `stopRequested` at its end, this returns false even while
	/// `form.MigrationFinished` is still executing on the worker.
	/// </summary>
	public bool IsRunning()
	{
		bool running = false;
		bool lockTaken = false;
		object lockObject = null;
		try
		{
			// Monitor.Enter with the lockTaken flag and the finally block below behaves like a
			// lock statement on `syncRoot`. Exit runs only if Enter actually took the lock.
			Monitor.Enter(lockObject = syncRoot, ref lockTaken);
			if (worker != null)
			{
				// ThreadState is compared by equality here, so Unstarted, Running and
				// WaitSleepJoin all count as not stopped.
				running = worker.ThreadState != ThreadState.Stopped;
				running = (running && !stopRequested);
			}
			else
			{
				running = !stopRequested;
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(lockObject);
			}
		}
		return running;
	}

	/// <summary>
	/// Records a stop request only once a worker exists; before `StartWorker` the call has no
	/// effect. The method only sets the flag and does not itself interrupt the worker thread.
	/// </summary>
	public void RequestCancel()
	{
		if (worker != null)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				stopRequested = true;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
	}

	/// <summary>
	/// Reads the same flag under the same lock. Because `Run` also sets it when it finishes, true
	/// here means either a request or a completed run.
	/// </summary>
	public bool IsCancelRequested()
	{
		bool requested = false;
		bool lockTaken = false;
		object lockObject = null;
		try
		{
			Monitor.Enter(lockObject = syncRoot, ref lockTaken);
			requested = stopRequested;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(lockObject);
			}
		}
		return requested;
	}

	/// <summary>
	/// `values` is positional, and null entries are skipped. For a ProgressBar, index 0 is the
	/// value and index 1 the maximum. For other controls, index 0 is Enabled, 1 is Text and 2 is
	/// Visible. For example, new object[2] { 0, 12 } on a progress bar sets Value to 0 first, then
	/// Maximum to 12.
	/// </summary>
	private void UpdateControl(Control control, object[] values)
	{
		// When called from the worker, InvokeRequired is true, so the method re-enters itself on
		// the UI thread through the blocking Invoke and returns. The second pass does the work.
		if (control.InvokeRequired)
		{
			ControlUpdateDelegate update = UpdateControl;
			control.Invoke(update, new object[2] { control, values });
			return;
		}
		if (control is ProgressBar)
		{
			// Convert.ToInt16 throws OverflowException above 32767, and ProgressBar rejects a
			// value outside its Minimum..Maximum range. Callers must keep values and maxima within
			// those bounds.
			if (values.Length >= 1 && values[0] != null)
			{
				(control as ProgressBar).Value = Convert.ToInt16(values[0]);
			}
			if (values.Length >= 2 && values[1] != null)
			{
				(control as ProgressBar).Maximum = Convert.ToInt16(values[1]);
			}
			return;
		}
		// For non-progress controls, entries are handled in positional order. A null earlier entry
		// lets a caller change only Text or Visible.
		if (values.Length >= 1 && values[0] != null)
		{
			control.Enabled = Convert.ToBoolean(values[0]);
		}
		if (values.Length >= 2 && values[1] != null)
		{
			control.Text = Convert.ToString(values[1]);
		}
		if (values.Length >= 3 && values[2] != null)
		{
			control.Visible = Convert.ToBoolean(values[2]);
		}
	}

	/// <summary>
	/// Adds one row with time, section, action, status and message in that column order. It
	/// marshals to the grid's UI thread the same way `UpdateControl` does.
	/// </summary>
	private void AddResultRow(DateTime time, string section, string action, string status, string message)
	{
		if (form.resultGrid.InvokeRequired)
		{
			ResultLogDelegate addRow = AddResultRow;
			form.resultGrid.Invoke(addRow, new object[5] { time, section, action, status, message });
			return;
		}
		form.resultGrid.Rows.Add(new object[5] { time, section, action, status, message });
	}

	/// <summary>
	/// Sets only the value of the sub bar, which `Run` moves through fixed percentages between
	/// stages.
	/// </summary>
	private void SetSubProgress(int value)
	{
		UpdateControl(form.subProgress, new object[1] { value });
	}

	/// <summary>
	/// Sets only the value of the main bar. The stage must already have set the maximum, because
	/// the ProgressBar rejects a value above it.
	/// </summary>
	private void SetMainProgress(int value)
	{
		UpdateControl(form.mainProgress, new object[1] { value });
	}

	/// <summary>
	/// Records the step twice. `Results` gets an entry that is always marked Success, with the four
	/// texts joined by tabs. The grid gets a row stamped with the current time. Whether the step
	/// passed or failed shows only in the status text.
	/// </summary>
	private void LogResult(string section, string action, string status, string message)
	{
		Results.Add(new StateResultObject(StateResultConst.Success, section + "\t" + action + "\t" + status + "\t" + message, null, ResourceStrings.ResolveString(-1686446216)));
		AddResultRow(DateTime.Now, section, action, status, message);
	}

	/// <summary>
	/// Each call creates and starts a new thread on `Run`, then blocks the calling thread for 200
	/// ms before returning.
	/// </summary>
	public void StartWorker()
	{
		worker = new Thread(Run);
		worker.Start();
		Thread.Sleep(200);
	}

	/// <summary>
	/// This does nothing unless certificates were selected (`MigrateCertificates`). Root certificates are installed
	/// only when `InstallRootCertificates` is set. Other certificates are always attempted until the `SSLCerts` limit of
	/// successful adds is reached.
	/// </summary>
	private void MigrateCertificates()
	{
		if (!options.MigrateCertificates)
		{
			return;
		}
		// One SSL helper serves all adds. Its accumulated SRO list is copied into `Results` after
		// the loop.
		SSL ssl = new SSL();
		// Splits the selection into roots and others for the progress maximum below.
		int rootCount = options.CertificateFiles.Count((CertItemFile certFile) => certFile.IsRoot);
		int nonRootCount = options.CertificateFiles.Count - rootCount;
		// The progress maximum counts only certificates that will be attempted. For example, with
		// 5 files of which 2 are roots and `InstallRootCertificates` off, the maximum is 3.
		int total = ((!options.InstallRootCertificates) ? nonRootCount : options.CertificateFiles.Count);
		int progress = 0;
		// Sets the bar to value 0 and maximum `total` in one call.
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		int added = 0;
		// The limit counts successful adds only. For example, with a limit of 2 and files A (which
		// fails), B, C and D: B and C are added, and the loop stops before D.
		long limit = form.targetCounter.SSLCerts;
		// When the pending message list holds a particular entry, each selected certificate is
		// first described through `form.AddMessage`. The description covers name, subject,
		// version, hash, private-key flag and the length of a PFX export. Export errors are
		// written into that text instead of stopping the run.
		if (form.pendingMessages.Contains(ResourceStrings.ResolveString(-1686446258)))
		{
			foreach (CertItemFile certItem in options.CertificateFiles)
			{
				form.AddMessage(ResourceStrings.ResolveString(-1686469188) + certItem.Cert.FriendlyName + ResourceStrings.ResolveString(-1686466624) + certItem.Cert.Subject + ResourceStrings.ResolveString(-1686466624) + certItem.Cert.Version + ResourceStrings.ResolveString(-1686462490));
				form.AddMessage(ResourceStrings.ResolveString(-1686446243) + certItem.Cert.GetCertHashString());
				form.AddMessage(ResourceStrings.ResolveString(-1686446207) + certItem.Cert.HasPrivateKey);
				string exportInfo = ResourceStrings.ResolveString(-1686446183);
				try
				{
					// The export result is only measured. It is not stored or used further.
					byte[] exported = certItem.Cert.Export(X509ContentType.Pfx, ResourceStrings.ResolveString(-1686446103));
					exportInfo = exportInfo + ResourceStrings.ResolveString(-1686446093) + exported.Length + ResourceStrings.ResolveString(-1686446140);
				}
				catch (Exception ex)
				{
					exportInfo = exportInfo + ResourceStrings.ResolveString(-1686446126) + ex.Message;
				}
				form.AddMessage(exportInfo + ResourceStrings.ResolveString(-1686468546));
			}
		}
		foreach (CertItemFile certFile in options.CertificateFiles)
		{
			if (added >= limit)
			{
				break;
			}
			string certDescription = ResourceStrings.ResolveString(-1686469188) + certFile.Cert.FriendlyName + ResourceStrings.ResolveString(-1686466624) + certFile.Cert.Subject + ResourceStrings.ResolveString(-1686466624) + certFile.Cert.Version + ResourceStrings.ResolveString(-1686462490);
			// A root certificate with `InstallRootCertificates` off matches neither branch. It is
			// not added, logged or counted in progress.
			if (certFile.IsRoot && options.InstallRootCertificates)
			{
				// The boolean argument is true for roots and false in the other call below. The
				// file name is passed along with the certificate.
				StateResultObject rootResult = ssl.Add(certFile.Cert, form.connectInfo, true, certFile.FileName);
				LogResult(ResourceStrings.ResolveString(-1686446541), certDescription, (rootResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026), rootResult.Message);
				// Post-increment reports the count before this certificate, so the bar lags by one
				// until `SetMainProgress(total)` after the loop.
				SetMainProgress(progress++);
				if (rootResult.State == StateResultConst.Success)
				{
					added++;
				}
			}
			if (!certFile.IsRoot)
			{
				StateResultObject certResult = ssl.Add(certFile.Cert, form.connectInfo, false, certFile.FileName);
				LogResult(ResourceStrings.ResolveString(-1686446541), certDescription, (certResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026), certResult.Message);
				SetMainProgress(progress++);
				if (certResult.State == StateResultConst.Success)
				{
					added++;
				}
			}
		}
		// Makes the bar end full, even when the limit stopped the loop early.
		SetMainProgress(total);
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			Results.AddRange(ssl.SRO);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
		// Only successful adds increase the shared total.
		form.totalCounter.SSLCerts += added;
	}

	/// <summary>
	/// First defaults pass, run before user creation. For each section of the parsed defaults,
	/// `ProcessDefaults` in mode 0 gathers the user names found there into `migrateUsers`. If the
	/// parser or its Defaults list is missing, the method logs one not-found row and returns.
	/// </summary>
	private void CollectDefaults()
	{
		int defaultCount = 0;
		int progress = 0;
		string sectionName = string.Empty;
		if (form.gaDataParser == null)
		{
			LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686454816), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686446567));
			return;
		}
		if (form.gaDataParser.Defaults != null)
		{
			// The progress maximum comes from Defaults.Count, while the loop below advances once
			// per key of DefaultsConfigNode.
			defaultCount = form.gaDataParser.Defaults.Count;
		}
		else
		{
			LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686454816), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686446567));
			return;
		}
		LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686446480), ResourceStrings.ResolveString(-1686468672), ResourceStrings.ResolveString(-1686446468) + defaultCount);
		UpdateControl(form.mainProgress, new object[2] { 0, defaultCount });
		SetMainProgress(progress);
		try
		{
			foreach (string key in form.gaDataParser.DefaultsConfigNode.Keys)
			{
				List<IIsConfigNodeData> nodes = form.gaDataParser.DefaultsConfigNode[key];
				if (nodes != null)
				{
					// Maps each known key to a section name. `sectionName` is declared outside the
					// loop, so an unknown key reuses the previous key's name, or the empty string
					// if it is the first key.
					if (key == ResourceStrings.ResolveString(-1686446428))
					{
						sectionName = ResourceStrings.ResolveString(-1686447871);
					}
					else if (key == ResourceStrings.ResolveString(-1686446454))
					{
						sectionName = ResourceStrings.ResolveString(-1686466230);
					}
					else if (key == ResourceStrings.ResolveString(-1686446349))
					{
						sectionName = ResourceStrings.ResolveString(-1686447845);
					}
					else if (key == ResourceStrings.ResolveString(-1686446376))
					{
						sectionName = ResourceStrings.ResolveString(-1686447764);
					}
					else if (key == ResourceStrings.ResolveString(-1686457255))
					{
						sectionName = ResourceStrings.ResolveString(-1686447795);
					}
					// The mode argument 0 selects the user-gathering branch in `ProcessDefaults`.
					StateResultObject sectionResult = ProcessDefaults(sectionName, nodes, 0);
					string status = ((sectionResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447711), status, ResourceStrings.ResolveString(-1686447697) + sectionName);
					// A Warning adds a second row with the detail message. The first row's status
					// already reads as failure for any state other than Success.
					if (sectionResult.State == StateResultConst.Warning)
					{
						LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447711), status, ResourceStrings.ResolveString(-1686447737) + sectionResult.Message);
					}
				}
				// Progress advances once per key, including keys with null lists.
				SetMainProgress(++progress);
			}
		}
		catch (Exception ex)
		{
			// One exception ends the whole loop, and the remaining sections are not processed.
			LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447721), ResourceStrings.ResolveString(-1686468026), ResourceStrings.ResolveString(-1686447645) + ex.ToString());
		}
	}

	/// <summary>
	/// Shared worker for both defaults passes. Mode 0 reads the user-name attribute of each node
	/// into `migrateUsers`. Mode 1 runs only when `form.miscCheck1` is checked, and writes the
	/// section to the target through `IIsMan.create_update_default_info`. Any other mode, or mode 1
	/// with the box unchecked, returns Success with empty details.
	/// </summary>
	private StateResultObject ProcessDefaults(string sectionName, List<IIsConfigNodeData> nodes, int mode)
	{
		// The result starts as Warning and turns Success only after the chosen branch finishes
		// without throwing.
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.Warning;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686447620);
		string details = string.Empty;
		try
		{
			if (mode == 0)
			{
				int userCount = 0;
				foreach (IIsConfigNodeData node in nodes)
				{
					IIsConfigAttribute userAttr = node.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686470335), StringComparison.OrdinalIgnoreCase));
					if (userAttr != null)
					{
						// Each found name gets a fresh 10-character password from
						// `MainLib.PasswordMake`. The type field is not set here.
						MigrateUserItem newUser = new MigrateUserItem();
						newUser.Username = userAttr.Value;
						newUser.Password = MainLib.PasswordMake(10);
						newUser.Message = ResourceStrings.ResolveString(-1686447654);
						// Duplicates are dropped case-insensitively, but `userCount` still counts
						// them. For example, three nodes naming the same user add one entry and
						// report 3.
						if (migrateUsers.Find((MigrateUserItem known) => known.Username.Equals(newUser.Username, StringComparison.OrdinalIgnoreCase)) == null)
						{
							migrateUsers.Add(newUser);
						}
						userCount++;
					}
				}
				details = ResourceStrings.ResolveString(-1686448065) + userCount + ResourceStrings.ResolveString(-1686448115);
			}
			if (mode == 1 && form.miscCheck1.Checked)
			{
				int updatedCount = 0;
				string defaultType = string.Empty;
				// Three section names share one default type, and a fourth gets another. The fifth
				// section name falls through to the not-handled message below.
				if (sectionName == ResourceStrings.ResolveString(-1686447845) || sectionName == ResourceStrings.ResolveString(-1686447871) || sectionName == ResourceStrings.ResolveString(-1686447764))
				{
					defaultType = ResourceStrings.ResolveString(-1686448108);
				}
				else if (sectionName == ResourceStrings.ResolveString(-1686466230))
				{
					defaultType = ResourceStrings.ResolveString(-1686466276);
				}
				if (!string.IsNullOrEmpty(defaultType))
				{
					// Passes the current `migrateUsers`, so in the second pass this call sees the
					// users that `MigrateUsers` created and gave passwords.
					StateResultObject updateResult = IIsMan.create_update_default_info(sectionName, defaultType, nodes, migrateUsers, form.connectInfo);
					if (updateResult.State == StateResultConst.Success)
					{
						details = ResourceStrings.ResolveString(-1686448007) + updatedCount + ResourceStrings.ResolveString(-1686468339) + updateResult.Message;
					}
					else
					{
						details = ResourceStrings.ResolveString(-1686448052) + updateResult.Message;
					}
					// The update result goes into `Results` whether it succeeded or not.
					Results.Add(updateResult);
				}
				else
				{
					details = ResourceStrings.ResolveString(-1686448038);
				}
			}
			result.State = StateResultConst.Success;
			result.Message = sectionName + ResourceStrings.ResolveString(-1686447941) + details;
		}
		catch (Exception ex)
		{
			result.Message = sectionName + ResourceStrings.ResolveString(-1686447973) + ex.ToString();
			result.State = StateResultConst.Warning;
			result.Result = ex;
			result.TypeResult = ex.GetType();
		}
		return result;
	}

	/// <summary>
	/// Second defaults pass, run after `MigrateUsers`. It uses the same key-to-section mapping as
	/// `CollectDefaults`, but in mode 1, so sections are written to the target rather than read. If
	/// the parser is missing it returns without logging. Unlike the first pass, it does not check
	/// Defaults or move the progress bar.
	/// </summary>
	private void ApplyDefaults()
	{
		if (form.gaDataParser == null)
		{
			return;
		}
		try
		{
			string sectionName = string.Empty;
			foreach (string key in form.gaDataParser.DefaultsConfigNode.Keys)
			{
				List<IIsConfigNodeData> nodes = form.gaDataParser.DefaultsConfigNode[key];
				if (nodes == null)
				{
					continue;
				}
				// As in `CollectDefaults`, an unknown key keeps the previous section name.
				if (key == ResourceStrings.ResolveString(-1686446428))
				{
					sectionName = ResourceStrings.ResolveString(-1686447871);
				}
				else if (key == ResourceStrings.ResolveString(-1686446454))
				{
					sectionName = ResourceStrings.ResolveString(-1686466230);
				}
				else if (key == ResourceStrings.ResolveString(-1686446349))
				{
					sectionName = ResourceStrings.ResolveString(-1686447845);
				}
				else if (key == ResourceStrings.ResolveString(-1686446376))
				{
					sectionName = ResourceStrings.ResolveString(-1686447764);
				}
				else if (key == ResourceStrings.ResolveString(-1686457255))
				{
					sectionName = ResourceStrings.ResolveString(-1686447795);
				}
				StateResultObject sectionResult = ProcessDefaults(sectionName, nodes, 1);
				string status = ((sectionResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
				LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447898), status, ResourceStrings.ResolveString(-1686447697) + sectionName);
				if (sectionResult.State == StateResultConst.Warning)
				{
					LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447898), status, ResourceStrings.ResolveString(-1686447737) + sectionResult.Message);
				}
			}
		}
		catch (Exception ex)
		{
			// One exception ends the pass for all remaining sections.
			LogResult(ResourceStrings.ResolveString(-1686446592), ResourceStrings.ResolveString(-1686447721), ResourceStrings.ResolveString(-1686468026), ResourceStrings.ResolveString(-1686447877) + ex.ToString());
		}
	}

	/// <summary>
	/// Users are handled in three groups, each with its own progress range: site users (types 0 and
	/// 11), pool identities (type 6) and FTP users (types 7 and 10). Each group is merged into
	/// `migrateUsers` without duplicate names, and names in `ExcludedUserNames` are excluded. The last loop
	/// updates passwords in the configuration nodes.
	/// </summary>
	private void MigrateUsers()
	{
		string status = string.Empty;
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		// Runs before any user list is read. The Administrator rewrite in the site and FTP
		// configuration nodes therefore happens before the site, pool and FTP users are collected.
		ApplyAdministratorPolicy();
		// Site users are created only when sites are migrated (`MigrateWebSites`) and `UsePoolIdentity` is off. With `UsePoolIdentity`
		// set, the block below marks anonymous access without a named user instead.
		if (!options.UsePoolIdentity && options.MigrateWebSites)
		{
			List<MigrateUserItem> siteUsers = MainLib.GetUsersFromSites(options.WebSites);
			foreach (MigrateUserItem siteUser in siteUsers)
			{
				if (migrateUsers.Find((MigrateUserItem known) => known.Username.Equals(siteUser.Username, StringComparison.OrdinalIgnoreCase)) == null)
				{
					migrateUsers.Add(siteUser);
				}
			}
			// Exclusions apply to the whole merged list here, so they also drop entries that came
			// from `form.migrateItems` and the defaults pass.
			foreach (string excludedName in options.ExcludedUserNames)
			{
				migrateUsers.RemoveAll((MigrateUserItem known) => known.Username.Equals(excludedName, StringComparison.OrdinalIgnoreCase));
			}
			// `total` counts users of every type, but progress below moves only for site types, so
			// the bar jumps to `total` at the end.
			total = migrateUsers.Count;
			LogResult(ResourceStrings.ResolveString(-1686447912), ResourceStrings.ResolveString(-1686446480), ResourceStrings.ResolveString(-1686468672), ResourceStrings.ResolveString(-1686447317) + total);
			UpdateControl(form.mainProgress, new object[2] { 0, total });
			SetMainProgress(progress);
			foreach (MigrateUserItem user in migrateUsers)
			{
				// This loop handles only SITE and SITE_CONNECT_AS entries. Pool and FTP types wait
				// for their own loops.
				if (user.TypeMigr != MigrationUserType.SITE && user.TypeMigr != MigrationUserType.SITE_CONNECT_AS)
				{
					continue;
				}
				// A missing password is generated here; an existing one is kept.
				if (string.IsNullOrEmpty(user.Password))
				{
					user.Password = MainLib.PasswordMake(10);
				}
				// Under the admin-password policy, the Administrator account takes
				// `form.adminPassword` as its password instead of a generated one.
				if (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD && user.Username.Equals(UserExclude.ADMINISTRATOR, StringComparison.OrdinalIgnoreCase))
				{
					user.Password = form.adminPassword;
				}
				StateResultObject existResult = MainLib.UserExist(user.Username, form.connectInfo);
				// Under the admin-password policy, the Administrator account takes this branch
				// even when it exists. Under that policy the branch below never creates an
				// account: it only logs a row, and the anonymous settings are still applied.
				if (existResult.State == StateResultConst.NotExist || (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD && user.Username.Equals(UserExclude.ADMINISTRATOR, StringComparison.OrdinalIgnoreCase)))
				{
					if (form.adminFlags != UserExclude.FLAG_ADMIN_PASSWORD)
					{
						StateResultObject createResult = MainLib.CreateUserOnHost(user.Username, user.Password, form.connectInfo, ResourceStrings.ResolveString(-1686447259), null, true);
						user.State = createResult.State;
						status = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						message = ResourceStrings.ResolveString(-1686447281) + ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686447220) : ResourceStrings.ResolveString(-1686447176));
						LogResult(ResourceStrings.ResolveString(-1686447912), ResourceStrings.ResolveString(-1686454408), status, message + user.Username);
					}
					else
					{
						LogResult(ResourceStrings.ResolveString(-1686447912), ResourceStrings.ResolveString(-1686447129), ResourceStrings.ResolveString(-1686468672), ResourceStrings.ResolveString(-1686447105) + user.Username);
					}
					// Every site and location is scanned for each user. A location counts only if
					// it has an auth node and that node has the enabled attribute; the attribute's
					// value is not read.
					foreach (IIsConfigSite site in options.WebSites)
					{
						for (int locationIndex = 0; locationIndex < site.Locations.Count; locationIndex++)
						{
							List<IIsConfigNodeData> locationNodes = site.Locations.Values[locationIndex];
							// IndexOf > 0 requires the schema text to appear after the start of
							// the path. A match at index 0, or no match, skips the location.
							IIsConfigNodeData authNode = locationNodes.Find((IIsConfigNodeData nodeData) => nodeData.IisSchemaPath.IndexOf(ResourceStrings.ResolveString(-1686451327)) > 0);
							if (authNode == null)
							{
								continue;
							}
							IIsConfigAttribute enabledAttr = authNode.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686451297), StringComparison.OrdinalIgnoreCase));
							if (enabledAttr == null)
							{
								continue;
							}
							IIsConfigAttribute userAttr = authNode.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686470335), StringComparison.OrdinalIgnoreCase));
							if (userAttr != null)
							{
								// A location naming this user gets the user and password. A
								// location with an empty or missing user attribute only gets
								// anonymous access enabled.
								if (userAttr.Value.Equals(user.Username, StringComparison.OrdinalIgnoreCase))
								{
									site.AnonEnabled = true;
									site.AnonUser = user.Username;
									site.AnonUserPwd = user.Password;
								}
								else if (string.IsNullOrEmpty(userAttr.Value.ToString()))
								{
									site.AnonEnabled = true;
								}
							}
							else
							{
								site.AnonEnabled = true;
							}
						}
					}
				}
				else
				{
					// FoundHere keeps the account out of the user list written by `SaveUserList`.
					user.State = StateResultConst.FoundHere;
					LogResult(ResourceStrings.ResolveString(-1686447912), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686447156), ResourceStrings.ResolveString(-1686447144) + user.Username);
				}
				SetMainProgress(progress++);
			}
			SetMainProgress(total);
		}
		// Runs regardless of `MigrateWebSites`. Every web site location whose auth node has the
		// enabled attribute marks its site anonymous with an empty user.
		if (options.UsePoolIdentity)
		{
			foreach (IIsConfigSite site in options.WebSites)
			{
				for (int locationIndex = 0; locationIndex < site.Locations.Count; locationIndex++)
				{
					List<IIsConfigNodeData> locationNodes = site.Locations.Values[locationIndex];
					IIsConfigNodeData authNode = locationNodes.Find((IIsConfigNodeData nodeData) => nodeData.IisSchemaPath.IndexOf(ResourceStrings.ResolveString(-1686451327)) > 0);
					if (authNode == null)
					{
						continue;
					}
					IIsConfigAttribute enabledAttr = authNode.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686451297), StringComparison.OrdinalIgnoreCase));
					if (enabledAttr != null)
					{
						site.AnonEnabled = true;
						site.AnonUser = string.Empty;
					}
				}
			}
		}
		if (options.Pools.Count > 0)
		{
			List<MigrateUserItem> poolUsers = MainLib.GetUsersFromPools(options.Pools);
			// Here exclusions apply to the pool list before merging. Entries already in
			// `migrateUsers` from earlier sources are therefore not removed by this step.
			foreach (string excludedName in options.ExcludedUserNames)
			{
				poolUsers.RemoveAll((MigrateUserItem known) => known.Username.Equals(excludedName, StringComparison.OrdinalIgnoreCase));
			}
			foreach (MigrateUserItem poolUser in poolUsers)
			{
				if (migrateUsers.Find((MigrateUserItem known) => known.Username.Equals(poolUser.Username, StringComparison.OrdinalIgnoreCase)) == null)
				{
					migrateUsers.Add(poolUser);
				}
			}
			// Counts the pool list, including names already merged from earlier sources. The loop
			// below handles every POOL-typed entry of `migrateUsers`.
			total = poolUsers.Count;
			progress = 0;
			UpdateControl(form.mainProgress, new object[2] { 0, total });
			SetMainProgress(progress);
			LogResult(ResourceStrings.ResolveString(-1686447572), ResourceStrings.ResolveString(-1686446480), ResourceStrings.ResolveString(-1686468672), ResourceStrings.ResolveString(-1686447554) + total);
			foreach (MigrateUserItem user in migrateUsers)
			{
				if (user.TypeMigr != MigrationUserType.POOL)
				{
					continue;
				}
				if (string.IsNullOrEmpty(user.Password))
				{
					user.Password = MainLib.PasswordMake(10);
				}
				if (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD && user.Username.Equals(UserExclude.ADMINISTRATOR, StringComparison.OrdinalIgnoreCase))
				{
					user.Password = form.adminPassword;
				}
				StateResultObject existResult = MainLib.UserExist(user.Username, form.connectInfo);
				// Unlike the site loop, pool identities are created even under the admin-password
				// policy.
				if (existResult.State == StateResultConst.NotExist)
				{
					StateResultObject createResult = MainLib.CreateUserOnHost(user.Username, user.Password, form.connectInfo, ResourceStrings.ResolveString(-1686447505), null, true);
					user.State = createResult.State;
					status = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					message = ResourceStrings.ResolveString(-1686447533) + ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686447220) : ResourceStrings.ResolveString(-1686447176));
					LogResult(ResourceStrings.ResolveString(-1686447572), ResourceStrings.ResolveString(-1686454408), status, message + user.Username);
				}
				else
				{
					user.State = StateResultConst.FoundHere;
					LogResult(ResourceStrings.ResolveString(-1686447572), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686447156), ResourceStrings.ResolveString(-1686447144) + user.Username);
				}
				SetMainProgress(progress++);
			}
			SetMainProgress(total);
		}
		if (options.MigrateFtp)
		{
			// FTP users are collected only when FTP sites are migrated (`MigrateFtp`).
			List<MigrateUserItem> ftpUsers = MainLib.GetUsersFromFTP(options.FtpSites);
			// As with pools, FTP exclusions apply only to the newly collected list before merging.
			foreach (string excludedName in options.ExcludedUserNames)
			{
				ftpUsers.RemoveAll((MigrateUserItem known) => known.Username.Equals(excludedName, StringComparison.OrdinalIgnoreCase));
			}
			foreach (MigrateUserItem ftpUser in ftpUsers)
			{
				if (migrateUsers.Find((MigrateUserItem known) => known.Username.Equals(ftpUser.Username, StringComparison.OrdinalIgnoreCase)) == null)
				{
					migrateUsers.Add(ftpUser);
				}
			}
			total = ftpUsers.Count;
			progress = 0;
			UpdateControl(form.mainProgress, new object[2] { 0, total });
			SetMainProgress(progress);
			LogResult(ResourceStrings.ResolveString(-1686447444), ResourceStrings.ResolveString(-1686446480), ResourceStrings.ResolveString(-1686468672), ResourceStrings.ResolveString(-1686447428) + total);
			foreach (MigrateUserItem user in migrateUsers)
			{
				if (user.TypeMigr != MigrationUserType.FTP && user.TypeMigr != MigrationUserType.FTP_CONNECT_AS)
				{
					continue;
				}
				if (string.IsNullOrEmpty(user.Password))
				{
					user.Password = MainLib.PasswordMake(10);
				}
				if (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD && user.Username.Equals(UserExclude.ADMINISTRATOR, StringComparison.OrdinalIgnoreCase))
				{
					user.Password = form.adminPassword;
				}
				StateResultObject existResult = MainLib.UserExist(user.Username, form.connectInfo);
				// FTP accounts also ignore the admin policy when deciding whether to create.
				if (existResult.State == StateResultConst.NotExist)
				{
					StateResultObject createResult = MainLib.CreateUserOnHost(user.Username, user.Password, form.connectInfo, ResourceStrings.ResolveString(-1686447381), null, true);
					user.State = createResult.State;
					status = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					message = ResourceStrings.ResolveString(-1686447412) + ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686447220) : ResourceStrings.ResolveString(-1686447176));
					LogResult(ResourceStrings.ResolveString(-1686447444), ResourceStrings.ResolveString(-1686454408), status, message + user.Username);
				}
				else
				{
					user.State = StateResultConst.FoundHere;
					LogResult(ResourceStrings.ResolveString(-1686447444), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686447156), ResourceStrings.ResolveString(-1686447144) + user.Username);
				}
				SetMainProgress(progress++);
			}
			SetMainProgress(total);
		}
		// Gathers every node that carries the user-name attribute across web and FTP sites. It
		// covers the site, location, application, application location, virtual directory and
		// directory location levels. Empty strings are passed where `ApplyAdministratorPolicy`
		// passes the Administrator name.
		List<IIsConfigSite> webSites = options.WebSites;
		List<IIsConfigSite> ftpSites = options.FtpSites;
		// The ArrayList lets one loop walk both site lists. Each element is cast back to
		// List<IIsConfigSite> in the foreach.
		ArrayList siteLists = new ArrayList();
		siteLists.Add(webSites);
		siteLists.Add(ftpSites);
		List<IIsConfigNodeData> userNodes = new List<IIsConfigNodeData>();
		foreach (List<IIsConfigSite> siteList in siteLists)
		{
			foreach (IIsConfigSite site in siteList)
			{
				userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, site.ConfigData));
				foreach (string key in site.Locations.Keys)
				{
					userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, site.Locations[key]));
				}
				foreach (IIsSiteApplication application in site.Applications)
				{
					userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, application.ConfigData));
					foreach (string appKey in application.Locations.Keys)
					{
						userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, application.Locations[appKey]));
					}
					foreach (IIsSiteVirtualDirectory virtualDir in application.VirtualDir)
					{
						userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, virtualDir.ConfigData));
						foreach (string dirKey in virtualDir.Locations.Keys)
						{
							userNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), string.Empty, string.Empty, virtualDir.Locations[dirKey]));
						}
					}
				}
			}
		}
		// Writes each user's final password into every node naming that user, compared
		// case-insensitively; the work grows as users times nodes. Under the admin-password
		// policy, the condition below rejects every node, so no password is written here.
		foreach (MigrateUserItem user in migrateUsers)
		{
			if (string.IsNullOrEmpty(user.Password))
			{
				continue;
			}
			foreach (IIsConfigNodeData node in userNodes)
			{
				IIsConfigAttribute userAttr = MainLib.GetAttrFromNode(ResourceStrings.ResolveString(-1686470335), node);
				if (userAttr != null && userAttr.Value.Equals(user.Username, StringComparison.OrdinalIgnoreCase) && form.adminFlags != UserExclude.FLAG_ADMIN_PASSWORD)
				{
					IIsConfigAttribute passwordAttr = MainLib.GetAttrFromNode(ResourceStrings.ResolveString(-1686452954), node);
					if (passwordAttr != null)
					{
						passwordAttr.Value = user.Password;
					}
				}
			}
		}
	}

	/// <summary>
	/// Acts only under the two admin flags. It collects the site and FTP configuration nodes
	/// returned for the Administrator name. In each node with both a matching user attribute and a
	/// password attribute, it sets the password to `form.adminPassword`. Under FLAG_ADMIN_IEMT it
	/// also replaces the user name with a fixed string. The number of changed nodes is logged.
	/// </summary>
	private void ApplyAdministratorPolicy()
	{
		if (form.adminFlags != UserExclude.FLAG_ADMIN_IEMT && form.adminFlags != UserExclude.FLAG_ADMIN_PASSWORD)
		{
			return;
		}
		// This start row is written even when no node is found and the method returns early
		// without a summary row.
		LogResult(ResourceStrings.ResolveString(-1686452937), ResourceStrings.ResolveString(-1686454816), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686452966));
		List<IIsConfigSite> webSites = options.WebSites;
		List<IIsConfigSite> ftpSites = options.FtpSites;
		ArrayList siteLists = new ArrayList();
		siteLists.Add(webSites);
		siteLists.Add(ftpSites);
		List<IIsConfigNodeData> adminNodes = new List<IIsConfigNodeData>();
		foreach (List<IIsConfigSite> siteList in siteLists)
		{
			foreach (IIsConfigSite site in siteList)
			{
				adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, site.ConfigData));
				foreach (string key in site.Locations.Keys)
				{
					adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, site.Locations[key]));
				}
				foreach (IIsSiteApplication application in site.Applications)
				{
					adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, application.ConfigData));
					foreach (string appKey in application.Locations.Keys)
					{
						adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, application.Locations[appKey]));
					}
					foreach (IIsSiteVirtualDirectory virtualDir in application.VirtualDir)
					{
						adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, virtualDir.ConfigData));
						foreach (string dirKey in virtualDir.Locations.Keys)
						{
							adminNodes.AddRange(MainLib.GetConfigNodeByNameAttrValue(ResourceStrings.ResolveString(-1686470335), UserExclude.ADMINISTRATOR, string.Empty, virtualDir.Locations[dirKey]));
						}
					}
				}
			}
		}
		if (adminNodes.Count <= 0)
		{
			return;
		}
		long changedCount = 0L;
		foreach (IIsConfigNodeData node in adminNodes)
		{
			// The user attribute must have the user-name name and hold Administrator, compared
			// case-insensitively. Nodes lacking either attribute are left as they are.
			IIsConfigAttribute userAttr = node.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686470335), StringComparison.OrdinalIgnoreCase) && attribute.Value.Equals(UserExclude.ADMINISTRATOR, StringComparison.OrdinalIgnoreCase));
			IIsConfigAttribute passwordAttr = node.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686452954), StringComparison.OrdinalIgnoreCase));
			if (userAttr == null || passwordAttr == null)
			{
				continue;
			}
			// `changedCount` counts nodes, not attributes. Under FLAG_ADMIN_IEMT one node changes
			// two values but adds 1.
			if (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD)
			{
				passwordAttr.Value = form.adminPassword;
				changedCount++;
			}
			if (form.adminFlags == UserExclude.FLAG_ADMIN_IEMT)
			{
				userAttr.Value = ResourceStrings.ResolveString(-1686467951);
				passwordAttr.Value = form.adminPassword;
				changedCount++;
			}
		}
		if (form.adminFlags == UserExclude.FLAG_ADMIN_PASSWORD)
		{
			LogResult(ResourceStrings.ResolveString(-1686452937), ResourceStrings.ResolveString(-1686454816), ResourceStrings.ResolveString(-1686452885), ResourceStrings.ResolveString(-1686452874) + UserExclude.ADMINISTRATOR + ResourceStrings.ResolveString(-1686452920) + changedCount);
		}
		if (form.adminFlags == UserExclude.FLAG_ADMIN_IEMT)
		{
			LogResult(ResourceStrings.ResolveString(-1686452937), ResourceStrings.ResolveString(-1686454816), ResourceStrings.ResolveString(-1686452885), ResourceStrings.ResolveString(-1686452910) + UserExclude.ADMINISTRATOR + ResourceStrings.ResolveString(-1686452828) + changedCount);
		}
	}

	/// <summary>
	/// Writes a new file in the application's startup folder, with one line per user: name,
	/// password, state and type, joined by a fixed separator. Users marked FoundHere are left out.
	/// One log row reports the outcome.
	/// </summary>
	private void SaveUserList()
	{
		string status = string.Empty;
		string message = string.Empty;
		int savedCount = 0;
		try
		{
			StringBuilder lines = new StringBuilder();
			foreach (MigrateUserItem user in migrateUsers)
			{
				if (user.State != StateResultConst.FoundHere)
				{
					lines.AppendLine(user.Username + ResourceStrings.ResolveString(-1686469250) + user.Password + ResourceStrings.ResolveString(-1686469250) + user.State.ToString() + ResourceStrings.ResolveString(-1686469250) + user.TypeMigr);
					savedCount++;
				}
			}
			// The file name is built before it is known whether anything will be written. With no
			// lines, no file is created and a separate status is logged.
			string fileName = MainLib.NewFileName(System.Windows.Forms.Application.StartupPath, ResourceStrings.ResolveString(-1686452801), ResourceStrings.ResolveString(-1686452854));
			if (lines.Length > 0)
			{
				using (StreamWriter streamWriter = new StreamWriter(fileName))
				{
					// AppendLine already ended each line, so WriteLine adds one more line break at
					// the end of the file.
					streamWriter.WriteLine(lines.ToString());
					streamWriter.Close();
				}
				status = ResourceStrings.ResolveString(-1686468672);
				message = ResourceStrings.ResolveString(-1686452844) + savedCount + ResourceStrings.ResolveString(-1686452757) + fileName;
			}
			else
			{
				status = ResourceStrings.ResolveString(-1686452744);
				message = ResourceStrings.ResolveString(-1686452795);
			}
		}
		catch (Exception ex)
		{
			// Any failure, whether in building the name or in writing, is reported as one failure
			// row.
			status = ResourceStrings.ResolveString(-1686468026);
			message = ResourceStrings.ResolveString(-1686452777) + ex.ToString();
		}
		LogResult(ResourceStrings.ResolveString(-1686453189), ResourceStrings.ResolveString(-1686453231), status, message);
	}

	/// <summary>
	/// This runs when web sites, FTP sites or `CreatePhysicalFolders` are selected. Folders are gathered from web
	/// metadata (type 0) and FTP metadata (type 6), and only missing ones are created. `physDirs`
	/// keeps these entries for `ApplyPermissions`.
	/// </summary>
	private void CreatePhysicalDirectories()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		if (!options.MigrateWebSites && !options.MigrateFtp && !options.CreatePhysicalFolders)
		{
			return;
		}
		// Entries are appended, not replaced. Web folders come first, FTP folders after.
		physDirs.AddRange(MainLib.GetPhysDirsFromMeta(options.WebSites, MigratePhysDirType.SITE));
		physDirs.AddRange(MainLib.GetPhysDirsFromMeta(options.FtpSites, MigratePhysDirType.FTP_SERVER));
		total = physDirs.Count;
		message = ResourceStrings.ResolveString(-1686453222) + total;
		LogResult(ResourceStrings.ResolveString(-1686453165), ResourceStrings.ResolveString(-1686446480), status, message);
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		string localPath = string.Empty;
		foreach (MigratePhysDirItem dirItem in physDirs)
		{
			// When connected to a target, each path is rewritten by RemoteIO.ReplaceWindowsDisk
			// with the server name before it is tested and created. Otherwise the path is used as
			// stored.
			localPath = ((!form.isConnected) ? dirItem.Path : RemoteIO.ReplaceWindowsDisk(dirItem.Path, form.connectInfo.Srv));
			// Existing folders are logged with their own status and left untouched.
			if (Directory.Exists(localPath))
			{
				status = ResourceStrings.ResolveString(-1686453085);
				message = ResourceStrings.ResolveString(-1686453073) + MainLib.MigratePhysDirTypeToString(dirItem.TypeMigr) + ResourceStrings.ResolveString(-1686453057) + localPath + ResourceStrings.ResolveString(-1686462490);
			}
			else
			{
				try
				{
					Directory.CreateDirectory(localPath);
					status = ResourceStrings.ResolveString(-1686468672);
					message = ResourceStrings.ResolveString(-1686453092) + localPath + ResourceStrings.ResolveString(-1686453016) + MainLib.MigratePhysDirTypeToString(dirItem.TypeMigr) + ResourceStrings.ResolveString(-1686462490);
				}
				catch (Exception ex)
				{
					status = ResourceStrings.ResolveString(-1686468026);
					message = ResourceStrings.ResolveString(-1686453047) + localPath + ResourceStrings.ResolveString(-1686452441) + ex.ToString();
					// A failed creation is recorded both as a Warning in `Results` and as a
					// failure row.
					Results.Add(new StateResultObject(StateResultConst.Warning, message, ex, methodName));
				}
			}
			// The bar is not advanced per folder; it jumps to `total` after the loop.
			LogResult(ResourceStrings.ResolveString(-1686453165), ResourceStrings.ResolveString(-1686454408), status, message);
		}
		SetMainProgress(total);
	}

	/// <summary>
	/// A pool that already exists (`FindPool` returns Info) is changed only when `UpdateExistingPools` is set.
	/// Otherwise it is passed over with no row in the grid.
	/// </summary>
	private void MigratePools()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		// With no pools, no row is logged and the bars are not changed.
		total = options.Pools.Count;
		if (total <= 0)
		{
			return;
		}
		message = ResourceStrings.ResolveString(-1686452427) + total;
		LogResult(ResourceStrings.ResolveString(-1686452452), ResourceStrings.ResolveString(-1686446480), status, message);
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		foreach (IIsConfigPool pool in options.Pools)
		{
			// The Info state from `FindPool` stands for an existing pool. Any other state leads to
			// creation.
			StateResultObject findResult = IIsMan.FindPool(pool.PoolName, form.connectInfo);
			if (findResult.State == StateResultConst.Info)
			{
				message = findResult.Message;
				status = ResourceStrings.ResolveString(-1686447156);
				if (options.UpdateExistingPools)
				{
					message = ResourceStrings.ResolveString(-1686452376);
					// If UpdatePool returns SkipThis, neither its child rows nor its summary row
					// is logged. The settings, identity and compatibility steps still run.
					StateResultObject updateResult = IIsMan.UpdatePool(pool, form.connectInfo, pageSize);
					if (updateResult.State != StateResultConst.SkipThis)
					{
						LogChildResults(updateResult, ResourceStrings.ResolveString(-1686452355), ResourceStrings.ResolveString(-1686452398));
						string updateStatus = ((updateResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						LogResult(ResourceStrings.ResolveString(-1686452311), ResourceStrings.ResolveString(-1686452290), updateStatus, updateResult.Message);
					}
					// The order matters. `ApplyPoolSettings` sets a built-in identity type from
					// `GetIdentityType`, and `ApplyPoolUser`, run after it, switches the pool to
					// SpecificUser. Swapping the two calls would leave the built-in type committed
					// last.
					StateResultObject settingsResult = ApplyPoolSettings(pool);
					string settingsStatus = ((settingsResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686452311), ResourceStrings.ResolveString(-1686452290), settingsStatus, settingsResult.Message);
					// Only pools whose identity text matches a fixed value get a specific user
					// from `migrateUsers`.
					if (pool.Identity.Equals(ResourceStrings.ResolveString(-1686452339), StringComparison.OrdinalIgnoreCase))
					{
						StateResultObject userResult = ApplyPoolUser(pool);
						settingsStatus = ((userResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						LogResult(ResourceStrings.ResolveString(-1686452311), ResourceStrings.ResolveString(-1686452290), settingsStatus, userResult.Message);
					}
					StateResultObject compatResult = ApplyPoolCompatibility(pool);
					if (compatResult.State != StateResultConst.SkipThis)
					{
						string compatStatus = ((compatResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						LogResult(ResourceStrings.ResolveString(-1686452322), ResourceStrings.ResolveString(-1686452290), compatStatus, compatResult.Message);
					}
					// The summary row for an existing pool is written only when
					// `UpdateExistingPools` is set; otherwise the pool gets no row at all.
					LogResult(ResourceStrings.ResolveString(-1686470412), ResourceStrings.ResolveString(-1686452290), status, message + pool.PoolName);
				}
			}
			else
			{
				// Settings, identity and compatibility are applied even when creation did not
				// return Created. With no pool on the target, `ApplyPoolSettings` finds nothing to
				// change and still returns Success.
				StateResultObject createResult = IIsMan.CreatePool(pool, form.connectInfo, pageSize);
				message = createResult.Message;
				status = ((createResult.State == StateResultConst.Created) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
				StateResultObject settingsResult = ApplyPoolSettings(pool);
				string settingsStatus = ((settingsResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
				LogResult(ResourceStrings.ResolveString(-1686452240), ResourceStrings.ResolveString(-1686452290), settingsStatus, settingsResult.Message);
				if (pool.Identity.Equals(ResourceStrings.ResolveString(-1686452339), StringComparison.OrdinalIgnoreCase))
				{
					StateResultObject userResult = ApplyPoolUser(pool);
					settingsStatus = ((userResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686452288), ResourceStrings.ResolveString(-1686452290), settingsStatus, userResult.Message);
				}
				StateResultObject compatResult = ApplyPoolCompatibility(pool);
				if (compatResult.State != StateResultConst.SkipThis)
				{
					string compatStatus = ((compatResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686452322), ResourceStrings.ResolveString(-1686452290), compatStatus, compatResult.Message);
				}
				LogResult(ResourceStrings.ResolveString(-1686470412), ResourceStrings.ResolveString(-1686454408), status, message);
			}
			SetMainProgress(progress++);
		}
		SetMainProgress(total);
	}

	/// <summary>
	/// This returns SkipThis when neither `PoolCompatibility` nor `UsePoolIdentity` is set, when the pool is missing, or when
	/// no option applies. The options can only turn on 32-bit mode and the Integrated pipeline.
	/// They never turn either off.
	/// </summary>
	private StateResultObject ApplyPoolCompatibility(IIsConfigPool pool)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.SkipThis;
		result.ItemDescription = SysAppInfo.GetMethodName();
		string description = ResourceStrings.ResolveString(-1686452272);
		bool changed = false;
		try
		{
			if (options.PoolCompatibility || options.UsePoolIdentity)
			{
				// Each call opens and disposes its own ServerManager. Changes reach the target
				// only through CommitChanges below.
				using (ServerManager serverManager = IIsMan.get_valid_server_manager(form.connectInfo))
				{
					ApplicationPool appPool = serverManager.ApplicationPools[pool.PoolName];
					if (appPool == null)
					{
						return result;
					}
					description = ResourceStrings.ResolveString(-1686452698);
					// For example, with `PoolCompatibility` and `PoolCompatibility32Bit` set and
					// `ForcePool32Bit` off, 32-bit mode is turned on. With
					// `PoolCompatibility32Bit` set but `PoolCompatibility` off, only
					// `ForcePool32Bit` or the pool-identity pair can turn it on.
					if (options.ForcePool32Bit || (options.PoolIdentity32Bit && options.UsePoolIdentity) || (options.PoolCompatibility32Bit && options.PoolCompatibility))
					{
						appPool.Enable32BitAppOnWin64 = true;
						changed = true;
						description += ResourceStrings.ResolveString(-1686452731);
					}
					if (options.ForceIntegratedPipeline || (options.PoolIdentityIntegratedPipeline && options.UsePoolIdentity) || (options.PoolCompatibilityIntegratedPipeline && options.PoolCompatibility))
					{
						appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
						changed = true;
						description += ResourceStrings.ResolveString(-1686452706);
					}
					if (changed)
					{
						result.State = StateResultConst.Success;
						result.Message = description;
						// The state is Success once anything changed, even when `check_appconfig`
						// is false and nothing is committed.
						if (IIsMan.check_appconfig(pageSize))
						{
							serverManager.CommitChanges();
						}
					}
					return result;
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686452671) + description + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			result.State = StateResultConst.Warning;
			return result;
		}
	}

	/// <summary>
	/// Gives a pool a specific identity taken from `migrateUsers`. It finds the pool's node by a
	/// fixed schema path, reads its user-name attribute, and looks up a POOL or AD entry with that
	/// name, case-insensitively. The password comes from that entry, so `MigrateUsers` must run
	/// first to set it. Each missing link returns Warning with its own message.
	/// </summary>
	private StateResultObject ApplyPoolUser(IIsConfigPool pool)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.Warning;
		result.ItemDescription = SysAppInfo.GetMethodName();
		string description = ResourceStrings.ResolveString(-1686452272);
		try
		{
			IIsConfigNodeData processNode = pool.ConfigData.Find((IIsConfigNodeData nodeData) => nodeData.IisSchemaPath.Equals(ResourceStrings.ResolveString(-1686451219), StringComparison.OrdinalIgnoreCase));
			if (processNode != null)
			{
				IIsConfigAttribute userAttr = processNode.Attributes.Find((IIsConfigAttribute attribute) => attribute.Name.Equals(ResourceStrings.ResolveString(-1686470335), StringComparison.OrdinalIgnoreCase));
				if (userAttr != null)
				{
					MigrateUserItem poolUser = migrateUsers.Find((MigrateUserItem known) => known.Username.Equals(userAttr.Value, StringComparison.OrdinalIgnoreCase) && (known.TypeMigr == MigrationUserType.POOL || known.TypeMigr == MigrationUserType.AD));
					if (poolUser != null)
					{
						description = poolUser.Username;
						using (ServerManager serverManager = IIsMan.get_valid_server_manager(form.connectInfo))
						{
							ApplicationPool appPool = serverManager.ApplicationPools[pool.PoolName];
							// A pool missing on the target still ends in Success, with only the
							// user name as the description.
							if (appPool != null)
							{
								appPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
								appPool.ProcessModel.UserName = poolUser.Username;
								appPool.ProcessModel.Password = poolUser.Password;
								// The description gains its prefix only after a commit. Without a
								// commit the result is still Success.
								if (IIsMan.check_appconfig(pageSize))
								{
									serverManager.CommitChanges();
									description = ResourceStrings.ResolveString(-1686452547) + poolUser.Username;
								}
							}
						}
						result.State = StateResultConst.Success;
						result.Message = ResourceStrings.ResolveString(-1686452592) + description + ResourceStrings.ResolveString(-1686462490);
						return result;
					}
					result.Message = ResourceStrings.ResolveString(-1686452491);
					return result;
				}
				result.Message = ResourceStrings.ResolveString(-1686452518);
				return result;
			}
			result.Message = ResourceStrings.ResolveString(-1686453953);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686453989) + description + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			return result;
		}
	}

	/// <summary>
	/// Maps identity text, lowercased, to a built-in process identity. Four fixed strings select
	/// ApplicationPoolIdentity, LocalService, LocalSystem and NetworkService, and any other value
	/// also yields NetworkService. A null `identity` throws NullReferenceException at ToLower.
	/// </summary>
	private ProcessModelIdentityType GetIdentityType(string identity)
	{
		ProcessModelIdentityType identityType = ProcessModelIdentityType.NetworkService;
		string identityName = identity.ToLower();
		if (identityName == ResourceStrings.ResolveString(-1686453948))
		{
			identityType = ProcessModelIdentityType.ApplicationPoolIdentity;
		}
		else if (identityName == ResourceStrings.ResolveString(-1686453854))
		{
			identityType = ProcessModelIdentityType.LocalService;
		}
		else if (identityName == ResourceStrings.ResolveString(-1686453833))
		{
			identityType = ProcessModelIdentityType.LocalSystem;
		}
		else if (identityName == ResourceStrings.ResolveString(-1686453879))
		{
			identityType = ProcessModelIdentityType.NetworkService;
		}
		else
		{
			identityType = ProcessModelIdentityType.NetworkService;
		}
		return identityType;
	}

	/// <summary>
	/// Applies pipeline mode, runtime version and built-in identity type from the source pool to
	/// the target pool of the same name. It returns Success even when that pool does not exist on
	/// the target; only an exception leaves the initial Warning.
	/// </summary>
	private StateResultObject ApplyPoolSettings(IIsConfigPool pool)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.Warning;
		result.ItemDescription = SysAppInfo.GetMethodName();
		string description = ResourceStrings.ResolveString(-1686452272);
		// Concat treats null fields as empty, so this line does not throw even though it runs
		// before the try block.
		description = string.Concat(pool.ManagedPipeline, ResourceStrings.ResolveString(-1686466624), pool.Identity, ResourceStrings.ResolveString(-1686466624), pool.VerAspNet);
		try
		{
			using (ServerManager serverManager = IIsMan.get_valid_server_manager(form.connectInfo))
			{
				ApplicationPool appPool = serverManager.ApplicationPools[pool.PoolName];
				if (appPool != null)
				{
					// Classic is chosen only when `ManagedPipeline` equals a fixed string,
					// compared case-insensitively. Any other value, including empty, gives
					// Integrated. A null value throws and is caught below.
					appPool.ManagedPipelineMode = ((!pool.ManagedPipeline.Equals(ResourceStrings.ResolveString(-1686453860), StringComparison.OrdinalIgnoreCase)) ? ManagedPipelineMode.Integrated : ManagedPipelineMode.Classic);
					appPool.ManagedRuntimeVersion = pool.VerAspNet;
					appPool.ProcessModel.IdentityType = GetIdentityType(pool.Identity);
					if (IIsMan.check_appconfig(pageSize))
					{
						serverManager.CommitChanges();
					}
				}
			}
			result.State = StateResultConst.Success;
			result.Message = ResourceStrings.ResolveString(-1686453782) + description + ResourceStrings.ResolveString(-1686462490);
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686453806) + description + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
		}
		return result;
	}

	/// <summary>
	/// Runs the FTP stage and sizes the main bar for it. The maximum counts the FTP sites plus
	/// every virtual directory of their applications. `MigrateFtpVirtualDirectories` then advances
	/// the same bar with its own counter. For example, two sites with 3 and 4 directories give a
	/// maximum of 9.
	/// </summary>
	private void MigrateFtp()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		total = options.FtpSites.Count;
		foreach (IIsConfigSite ftpSite in options.FtpSites)
		{
			foreach (IIsSiteApplication application in ftpSite.Applications)
			{
				total += application.VirtualDir.Count;
			}
		}
		// With no FTP sites, no rows are written at all.
		if (total <= 0)
		{
			return;
		}
		message = ResourceStrings.ResolveString(-1686454270) + total;
		LogResult(ResourceStrings.ResolveString(-1686454160), ResourceStrings.ResolveString(-1686446480), status, message);
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		// `MigrateFtpSites` creates or updates each FTP site. Otherwise, if `TargetFtpSite` names a target site, the
		// folders of all source FTP sites go under that one site. With neither, only a not-found
		// row is logged.
		if (options.MigrateFtpSites)
		{
			StateResultObject createResult = CreateFtpSites();
			string createStatus = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
			LogResult(ResourceStrings.ResolveString(-1686454150), ResourceStrings.ResolveString(-1686454408), createStatus, createResult.Message);
		}
		else if (!string.IsNullOrEmpty(options.TargetFtpSite))
		{
			// With `allSites` true, the directories of every source FTP site go under
			// `TargetFtpSite`.
			StateResultObject vdirResult = MigrateFtpVirtualDirectories(true, options.TargetFtpSite, ResourceStrings.ResolveString(-1686467626));
			string vdirStatus = ((vdirResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
			LogResult(ResourceStrings.ResolveString(-1686454196), ResourceStrings.ResolveString(-1686454408), vdirStatus, vdirResult.Message);
		}
		else
		{
			LogResult(ResourceStrings.ResolveString(-1686454196), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686454109));
		}
		SetMainProgress(total);
	}

	/// <summary>
	/// Writes one row per child result of `parent`, mapping its state to a status word. Success and
	/// Created map to the success text; Warning and Failure to the failure text; NotFound,
	/// ExportNotFinished and NotExist to the not-found text; Notice to its own text; anything else
	/// to a default. SkipThis children get no row. A parent without children logs nothing.
	/// </summary>
	private void LogChildResults(StateResultObject parent, string section, string action)
	{
		if (parent.ChildSRO.Count <= 0)
		{
			return;
		}
		string status = string.Empty;
		foreach (StateResultObject child in parent.ChildSRO)
		{
			switch (child.State)
			{
			case StateResultConst.Success:
			case StateResultConst.Created:
				status = ResourceStrings.ResolveString(-1686468672);
				break;
			case StateResultConst.Warning:
			case StateResultConst.Failure:
				status = ResourceStrings.ResolveString(-1686468026);
				break;
			case StateResultConst.NotFound:
			case StateResultConst.ExportNotFinished:
			case StateResultConst.NotExist:
				status = ResourceStrings.ResolveString(-1686468014);
				break;
			case StateResultConst.Notice:
				status = ResourceStrings.ResolveString(-1686467936);
				break;
			default:
				status = ResourceStrings.ResolveString(-1686452744);
				break;
			}
			if (child.State != StateResultConst.SkipThis)
			{
				LogResult(section, action, status, child.Message);
			}
		}
	}

	/// <summary>
	/// Creates or updates each selected FTP site, then moves its virtual directories with
	/// `MigrateFtpVirtualDirectories` limited to that site. `currentSite` names the site being
	/// handled, so an exception message points at the site where the loop stopped. Any exception
	/// ends the loop for all remaining sites.
	/// </summary>
	private StateResultObject CreateFtpSites()
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.Warning;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686454135);
		string currentSite = string.Empty;
		try
		{
			foreach (IIsConfigSite ftpSite in options.FtpSites)
			{
				currentSite = ftpSite.SiteName;
				bool ready = false;
				// Info means the site already exists. An existing site is updated only when `UpdateExistingFtp`
				// is set, and is otherwise skipped.
				if (IIsMan.FindSite(ftpSite.SiteName, form.connectInfo).State != StateResultConst.Info)
				{
					// UpdateSite below receives 0 for both limit arguments, whereas `MigrateSites`
					// passes the app and directory limits.
					StateResultObject createResult = IIsMan.CreateSite(ftpSite, form.connectInfo, pageSize);
					string status = ((createResult.State != StateResultConst.Created) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
					LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454408), status, createResult.Message);
					// For a new site, directories are moved only when creation returned Created.
					// The outcome of the update does not affect this.
					ready = createResult.State == StateResultConst.Created;
					// The tag marks the site as created in this run.
					// `MigrateFtpVirtualDirectories` then updates its existing folders without
					// checking `UpdateExistingFtp`.
					ftpSite.Tag = ResourceStrings.ResolveString(-1686454022);
					long appCount = 0L;
					long vdirCount = 0L;
					StateResultObject updateResult = IIsMan.UpdateSite(ftpSite, form.connectInfo, out appCount, out vdirCount, 0L, 0L, pageSize);
					status = ((updateResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454065), status, updateResult.Message);
					LogChildResults(updateResult, ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686453467));
				}
				else
				{
					LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686453503) + ftpSite.SiteName);
					if (!options.UpdateExistingFtp)
					{
						LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686453482) + ftpSite.SiteName);
						continue;
					}
					long appCount = 0L;
					long vdirCount = 0L;
					StateResultObject updateResult = IIsMan.UpdateSite(ftpSite, form.connectInfo, out appCount, out vdirCount, 0L, 0L, pageSize);
					string updateStatus = ((updateResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454408), updateStatus, updateResult.Message);
					// For an existing site, the update result decides whether directories are
					// moved.
					ready = updateResult.State == StateResultConst.Success;
					LogChildResults(updateResult, ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686452398));
				}
				if (ready)
				{
					StateResultObject vdirResult = MigrateFtpVirtualDirectories(false, ftpSite.SiteName, ResourceStrings.ResolveString(-1686467626));
					string vdirStatus = ((vdirResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686454042), ResourceStrings.ResolveString(-1686454408), vdirStatus, vdirResult.Message);
				}
			}
			// The success message names the last site processed.
			result.State = StateResultConst.Success;
			result.Message = ResourceStrings.ResolveString(-1686453383) + currentSite + ResourceStrings.ResolveString(-1686453427);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686453337) + currentSite + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			return result;
		}
	}

	/// <summary>
	/// Copies source FTP virtual directories into one application of a target FTP site: from all
	/// source sites when `allSites` is true, otherwise only from the site named `siteName`. New
	/// directories are created and existing ones updated under the rules below. Location settings
	/// are copied, and FTP users are optionally added to `FtpUsersGroup`. Creations are capped by
	/// the FtpLogins limit and added to the shared total.
	/// </summary>
	private StateResultObject MigrateFtpVirtualDirectories(bool allSites, string siteName, string appPath)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.Warning;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686453359) + siteName;
		int created = 0;
		// The FtpLogins limit caps new directories. For example, with a limit of 2, once two
		// creations return Created, the remaining directories are passed over but still advance
		// progress.
		long limit = form.targetCounter.FtpLogins;
		int progress = 0;
		string status = string.Empty;
		string message = string.Empty;
		string originalPath = string.Empty;
		try
		{
			// The bare name is used for every lookup on the target. The name as given is used in
			// messages and to filter source sites.
			string bareSiteName = MainLib.GetSiteNameWithOutBracket(siteName);
			Microsoft.Web.Administration.ServerManager serverManager = null;
			// The using block disposes the first manager. On a remote target, `serverManager` is
			// replaced after the first commit, and later reads and the final commit go to that
			// replacement, which the using declaration after the swap disposes.
			using (Microsoft.Web.Administration.ServerManager initialManager = serverManager = IIsMan.get_valid_server_manager(form.connectInfo))
			{
				Microsoft.Web.Administration.Configuration hostConfiguration = serverManager.GetApplicationHostConfiguration();
				// A missing target site returns the initial Warning, with nothing committed and no
				// path rewritten.
				Microsoft.Web.Administration.Site site = serverManager.Sites[bareSiteName];
				if (site == null)
				{
					return result;
				}
				if (form.connectInfo.IsRemote)
				{
					// On a remote target, the root directory's path is saved in `originalPath`,
					// rewritten through ReplaceWindowsDisk and committed before any other change.
					// From here on, a non-empty `originalPath` means the target holds the
					// rewritten path.
					originalPath = site.Applications[ResourceStrings.ResolveString(-1686467626)].VirtualDirectories[ResourceStrings.ResolveString(-1686467626)].PhysicalPath;
					site.Applications[ResourceStrings.ResolveString(-1686467626)].VirtualDirectories[ResourceStrings.ResolveString(-1686467626)].PhysicalPath = RemoteIO.ReplaceWindowsDisk(originalPath, form.connectInfo.Srv);
					serverManager.CommitChanges();
					serverManager = IIsMan.get_valid_server_manager(form.connectInfo);
					hostConfiguration = serverManager.GetApplicationHostConfiguration();
					site = serverManager.Sites[bareSiteName];
				}
				using Microsoft.Web.Administration.ServerManager replacementManager = (serverManager != initialManager) ? serverManager : null;
				Microsoft.Web.Administration.Configuration webConfiguration = serverManager.GetWebConfiguration(bareSiteName);
				// A missing application returns Warning. If the root path was rewritten, the
				// finally block puts it back.
				Microsoft.Web.Administration.Application application = site.Applications[appPath];
				if (application == null)
				{
					result.Message = ResourceStrings.ResolveString(-1686453268) + siteName;
					return result;
				}
				Microsoft.Web.Administration.ConfigurationElementCollection collection = application.GetCollection();
				// The site list is copied so the `RemoveAll` below does not change `options.FtpSites`.
				List<IIsConfigSite> sites = MainLib.CopyListSiteObject(options.FtpSites);
				if (!allSites)
				{
					// Without `allSites`, only the source site with the same name, compared
					// case-insensitively, stays in the copy.
					sites.RemoveAll((IIsConfigSite otherSite) => !otherSite.SiteName.Equals(siteName, StringComparison.OrdinalIgnoreCase));
				}
				foreach (IIsConfigSite ftpSite in sites)
				{
					string siteLabel = ResourceStrings.ResolveString(-1686453281) + ftpSite.SiteName + ResourceStrings.ResolveString(-1686468719);
					foreach (IIsSiteApplication ftpApplication in ftpSite.Applications)
					{
						string appLabel = ResourceStrings.ResolveString(-1686453714) + ftpApplication.Name + ResourceStrings.ResolveString(-1686453755) + ftpApplication.Path + ResourceStrings.ResolveString(-1686468719);
						foreach (IIsSiteVirtualDirectory virtualDir in ftpApplication.VirtualDir)
						{
							// `created` counts only new directories whose settings returned
							// Created, so failed creations do not use up the limit.
							if (created < limit)
							{
								bool apply = false;
								Microsoft.Web.Administration.ConfigurationElement element = null;
								// An existing folder is updated in place only if its site was
								// created in this run or `UpdateExistingFtp` is set. New elements are added to
								// the collection only after their settings are applied.
								Microsoft.Web.Administration.VirtualDirectory existingDir = application.VirtualDirectories[virtualDir.Path];
								if (existingDir == null)
								{
									// A new element gets two attributes, from the source
									// directory's Path and PhysicalPath.
									element = collection.CreateElement(ResourceStrings.ResolveString(-1686453738));
									element[ResourceStrings.ResolveString(-1686469822)] = virtualDir.Path;
									element[ResourceStrings.ResolveString(-1686453649)] = virtualDir.PhysicalPath;
									apply = true;
								}
								else if (!ftpSite.Tag.Equals(ResourceStrings.ResolveString(-1686454022), StringComparison.OrdinalIgnoreCase))
								{
									if (!options.UpdateExistingFtp)
									{
										message = ResourceStrings.ResolveString(-1686453696) + virtualDir.Path + ResourceStrings.ResolveString(-1686453672);
										LogResult(ResourceStrings.ResolveString(-1686453622), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686468014), message);
									}
									else
									{
										element = existingDir;
										apply = true;
										message = ResourceStrings.ResolveString(-1686453696) + virtualDir.Path + ResourceStrings.ResolveString(-1686453532);
										LogResult(ResourceStrings.ResolveString(-1686453622), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686468014), message);
									}
								}
								else
								{
									element = existingDir;
									apply = true;
								}
								if (apply)
								{
									if (existingDir == null)
									{
										// Settings are written into the element before it joins
										// the collection. The element is added even when that call
										// returned SkipThis or failed.
										StateResultObject metaResult = IIsMan.create_meta_info_iis(element, virtualDir.ConfigData);
										if (metaResult.State != StateResultConst.SkipThis)
										{
											status = ((metaResult.State != StateResultConst.Created) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
											message = siteLabel + ResourceStrings.ResolveString(-1686463460) + appLabel + ResourceStrings.ResolveString(-1686453506) + virtualDir.Name + ResourceStrings.ResolveString(-1686453553) + metaResult.Message;
											LogResult(ResourceStrings.ResolveString(-1686453622), ResourceStrings.ResolveString(-1686454408), status, message);
											if (metaResult.State == StateResultConst.Created)
											{
												created++;
											}
										}
										collection.Add(element);
									}
									// The source location key uses `ftpSite.SiteName` as stored,
									// while the key written to the target uses `bareSiteName`.
									// Both append the directory's Name after a fixed separator.
									string locationPath = ftpSite.SiteName + ResourceStrings.ResolveString(-1686467626) + virtualDir.Name;
									string locationKey = bareSiteName + ResourceStrings.ResolveString(-1686467626) + virtualDir.Name;
									if (ftpSite.Locations.ContainsKey(locationPath))
									{
										List<IIsConfigNodeData> locationNodes = ftpSite.Locations[locationPath];
										if (locationNodes != null)
										{
											StateResultObject locationResult = IIsMan.create_meta_info_location(locationKey, locationNodes, hostConfiguration, webConfiguration, form.connectInfo);
											status = ((locationResult.State != StateResultConst.Created) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
											message = siteLabel + ResourceStrings.ResolveString(-1686463460) + appLabel + ResourceStrings.ResolveString(-1686453506) + virtualDir.Name + ResourceStrings.ResolveString(-1686453553) + locationResult.Message;
											LogResult(ResourceStrings.ResolveString(-1686453539), ResourceStrings.ResolveString(-1686454408), status, message);
										}
									}
								}
							}
							// Progress moves for each source directory, including those skipped by
							// the limit or by the update rules.
							SetMainProgress(progress++);
						}
					}
				}
				// When `check_appconfig` is false, nothing is committed and `originalPath` stays
				// set, so on a remote target the finally block restores the root path through the
				// helper.
				if (IIsMan.check_appconfig(pageSize))
				{
					if (form.connectInfo.IsRemote)
					{
						// The server-local root path is put back just before committing. If the
						// method stops before this commit, the finally block restores it.
						site.Applications[ResourceStrings.ResolveString(-1686467626)].VirtualDirectories[ResourceStrings.ResolveString(-1686467626)].PhysicalPath = originalPath;
					}
					serverManager.CommitChanges();
					// Clearing it tells the finally block that the committed state already holds
					// the original path.
					originalPath = string.Empty;
				}
			}
			// A fixed group value, like an empty one, disables this step. The step runs on every
			// call, so when `CreateFtpSites` calls this method once per site, the membership
			// request for each FTP user is repeated for each site. SkipThis results are not
			// logged.
			if (!string.IsNullOrEmpty(options.FtpUsersGroup) && !options.FtpUsersGroup.Equals(ResourceStrings.ResolveString(-1686469267), StringComparison.OrdinalIgnoreCase))
			{
				foreach (MigrateUserItem ftpUser in migrateUsers)
				{
					if (ftpUser.TypeMigr == MigrationUserType.FTP || ftpUser.TypeMigr == MigrationUserType.FTP_CONNECT_AS)
					{
						StateResultObject groupResult = MainLib.AddUserToGroup(ftpUser.Username, options.FtpUsersGroup, form.connectInfo);
						if (groupResult.State != StateResultConst.SkipThis)
						{
							status = ((groupResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
							message = ResourceStrings.ResolveString(-1686450892) + ftpUser.Username + ResourceStrings.ResolveString(-1686450941) + options.FtpUsersGroup + ResourceStrings.ResolveString(-1686462490);
							LogResult(ResourceStrings.ResolveString(-1686450918), ResourceStrings.ResolveString(-1686450830), status, message);
						}
					}
				}
			}
			// Adds only this call's creations. Each call starts `created` at 0 and compares it
			// against the full limit.
			form.totalCounter.FtpLogins += created;
			result.State = StateResultConst.Success;
			// The count in the message is the number of source directories visited, not the number
			// created.
			result.Message = ResourceStrings.ResolveString(-1686450820) + siteName + ResourceStrings.ResolveString(-1686450863) + progress + ResourceStrings.ResolveString(-1686450784);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686450766) + siteName + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			return result;
		}
		finally
		{
			// A root path rewritten for a remote target and not put back by the final commit.
			if (!string.IsNullOrEmpty(originalPath))
			{
				// Adds the restore result as a child. This also runs after an early return or an
				// exception.
				result.ChildSRO.Add(IIsMan.restore_root_physical_path(MainLib.GetSiteNameWithOutBracket(siteName), originalPath, form.connectInfo));
			}
		}
	}

	/// <summary>
	/// Each site counts toward the `Sites` limit once it is created, or once an update of an
	/// existing site is logged. Existing sites are updated only with `UpdateExistingSites`. All others go through
	/// create followed by update. Sites beyond the limit are logged and passed over.
	/// </summary>
	private void MigrateSites()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		total = options.WebSites.Count;
		if (total > 0)
		{
			message = ResourceStrings.ResolveString(-1686450719) + total;
			LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686446480), status, message);
			UpdateControl(form.mainProgress, new object[2] { 0, total });
			SetMainProgress(progress);
			int created = 0;
			long siteLimit = form.targetCounter.Sites;
			long vdirLimit = form.targetCounter.Vdirs;
			long appLimit = form.targetCounter.Apps;
			foreach (IIsConfigSite site in options.WebSites)
			{
				// A start row is logged for every site, including those past the limit.
				LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686450739), ResourceStrings.ResolveString(-1686466858), ResourceStrings.ResolveString(-1686450727) + site.SiteName);
				// Existence is checked before the limit, so it is queried even for sites that will
				// be passed over.
				bool siteExists = IIsMan.SiteExist(site, form.connectInfo);
				if (created < siteLimit)
				{
					// Uses the same diagnostic switch as `MigrateCertificates`. For each binding
					// with a certificate hash, the binding and a hex form of the hash text are
					// written through `form.AddMessage`.
					if (form.pendingMessages.Contains(ResourceStrings.ResolveString(-1686446258)))
					{
						form.AddMessage(site.SiteName);
						foreach (BindingHeader header in site.Headers)
						{
							if (string.IsNullOrEmpty(header.CertHash))
							{
								continue;
							}
							try
							{
								form.AddMessage(ResourceStrings.ResolveString(-1686451164) + header.Protocol + ResourceStrings.ResolveString(-1686463468) + header.IP + ResourceStrings.ResolveString(-1686463468) + header.Port + ResourceStrings.ResolveString(-1686463468) + header.Header);
								// The hash string's UTF-8 bytes are converted, not the hash value
								// itself. For example, the text "AB" gives bytes 0x41 and 0x42,
								// which BitConverter.ToString renders as "41-42". A fixed string
								// is then removed from that text.
								byte[] bytes = Encoding.UTF8.GetBytes(header.CertHash);
								string hashText = BitConverter.ToString(bytes).Replace(ResourceStrings.ResolveString(-1686451148), string.Empty);
								form.AddMessage(ResourceStrings.ResolveString(-1686451140) + hashText);
							}
							catch (Exception ex)
							{
								form.AddMessage(ResourceStrings.ResolveString(-1686451181) + ex.Message);
							}
							form.AddMessage(ResourceStrings.ResolveString(-1686466076));
						}
					}
					// With `UpdateExistingSites` off, an existing site still goes through the
					// create branch below.
					if (options.UpdateExistingSites && siteExists)
					{
						LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451100), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686450727) + site.SiteName);
						long appCount = 0L;
						long vdirCount = 0L;
						StateResultObject updateResult = IIsMan.UpdateSite(site, form.connectInfo, out appCount, out vdirCount, appLimit, vdirLimit, pageSize);
						string updateStatus = ((updateResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						if (updateResult.State != StateResultConst.SkipThis)
						{
							LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451100), updateStatus, updateResult.Message);
							// The site counts toward the limit whenever the update is logged,
							// whether it succeeded or failed. App and directory totals are not
							// added on this path.
							created++;
						}
						LogChildResults(updateResult, ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686452398));
					}
					else
					{
						LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686454408), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686450727) + site.SiteName);
						StateResultObject createResult = IIsMan.CreateSite(site, form.connectInfo, pageSize);
						string createStatus = ((createResult.State != StateResultConst.Created) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						// Only a Created result counts toward the limit, yet the update below runs
						// whatever creation returned.
						if (createResult.State == StateResultConst.Created)
						{
							created++;
						}
						LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686454408), createStatus, createResult.Message);
						LogChildResults(createResult, ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451078));
						long appCount = 0L;
						long vdirCount = 0L;
						StateResultObject updateResult = IIsMan.UpdateSite(site, form.connectInfo, out appCount, out vdirCount, appLimit, vdirLimit, pageSize);
						createStatus = ((updateResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						if (updateResult.State != StateResultConst.SkipThis)
						{
							LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451119), createStatus, updateResult.Message);
						}
						// App and directory counts from the update enter the shared totals only
						// when the update succeeded.
						if (updateResult.State == StateResultConst.Success)
						{
							form.totalCounter.Apps += appCount;
							form.totalCounter.Vdirs += vdirCount;
						}
						LogChildResults(updateResult, ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451034));
					}
					if (options.UpdateWebConfig)
					{
						// The site's web.config is updated only with `UpdateWebConfig`. The fixed 1000 is
						// passed where other calls pass `pageSize`.
						StateResultObject webConfigResult = IIsMan.UpdateSiteWebConfig(site, form.connectInfo, 1000);
						string webConfigStatus = ((webConfigResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						if (webConfigResult.State != StateResultConst.SkipThis)
						{
							LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451067), webConfigStatus, webConfigResult.Message);
						}
						LogChildResults(webConfigResult, ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686451041));
					}
				}
				LogResult(ResourceStrings.ResolveString(-1686469646), ResourceStrings.ResolveString(-1686450945), ResourceStrings.ResolveString(-1686466858), ResourceStrings.ResolveString(-1686450727) + site.SiteName);
				SetMainProgress(progress++);
			}
			// `created` includes updated sites as well as created ones.
			form.totalCounter.Sites += created;
			// Adds SITE, SITEDIR and VDIR users to `SiteUsersGroup`, unless the group name is
			// empty or equals a fixed value. SITE_CONNECT_AS users are not included here.
			if (!string.IsNullOrEmpty(options.SiteUsersGroup) && !options.SiteUsersGroup.Equals(ResourceStrings.ResolveString(-1686469267), StringComparison.OrdinalIgnoreCase))
			{
				foreach (MigrateUserItem siteUser in migrateUsers)
				{
					if (siteUser.TypeMigr != MigrationUserType.SITE && siteUser.TypeMigr != MigrationUserType.SITEDIR && siteUser.TypeMigr != MigrationUserType.VDIR)
					{
						continue;
					}
					StateResultObject groupResult = MainLib.AddUserToGroup(siteUser.Username, options.SiteUsersGroup, form.connectInfo);
					if (groupResult.State != StateResultConst.SkipThis)
					{
						status = ((groupResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						message = ResourceStrings.ResolveString(-1686450892) + siteUser.Username + ResourceStrings.ResolveString(-1686450941) + options.SiteUsersGroup + ResourceStrings.ResolveString(-1686462490);
						LogResult(ResourceStrings.ResolveString(-1686450999), ResourceStrings.ResolveString(-1686450830), status, message);
					}
				}
			}
		}
		// Also reached with no sites, leaving the bar at whatever maximum the previous stage set.
		SetMainProgress(total);
	}

	/// <summary>
	/// Creates the selected Windows groups, then users, then group memberships, in three passes
	/// that each reset the main bar. Group and user creation stop at the WinGroups and WinUsers
	/// limits. Successful creations are added to the shared totals, and each created user joins
	/// `migrateUsers` as a WINDOWS entry.
	/// </summary>
	private void MigrateAccounts()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		total = options.Groups.Count;
		message = ResourceStrings.ResolveString(-1686450399) + total;
		LogResult(ResourceStrings.ResolveString(-1686450421), ResourceStrings.ResolveString(-1686446480), status, message);
		LogResult(ResourceStrings.ResolveString(-1686450410), ResourceStrings.ResolveString(-1686446480), status, ResourceStrings.ResolveString(-1686450334) + options.Users.Count);
		LogResult(ResourceStrings.ResolveString(-1686450355), ResourceStrings.ResolveString(-1686446480), status, ResourceStrings.ResolveString(-1686450338) + options.GroupMemberships.Count);
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		int createdGroups = 0;
		int createdUsers = 0;
		long groupLimit = form.targetCounter.WinGroups;
		long userLimit = form.targetCounter.WinUsers;
		foreach (GaPrincipalInfo group in options.Groups)
		{
			StateResultObject existResult = MainLib.GroupExist(group.Name, form.connectInfo);
			// A missing group past the limit is neither created nor logged, but it still advances
			// progress.
			if (existResult.State == StateResultConst.NotExist)
			{
				if (createdGroups < groupLimit)
				{
					StateResultObject createResult = MainLib.CreateGroupOnHost(group.Name, string.IsNullOrEmpty(group.Description) ? ResourceStrings.ResolveString(-1686450290) : group.Description, form.connectInfo);
					status = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					// The child results of the create call are appended to `Results`, even on
					// failure.
					Results.AddRange(createResult.ChildSRO);
					if (createResult.State == StateResultConst.Success)
					{
						createdGroups++;
					}
					LogResult(ResourceStrings.ResolveString(-1686450186), ResourceStrings.ResolveString(-1686450830), status, createResult.Message);
				}
			}
			else
			{
				// An existing group counts as success only for FoundHere. Any other state except
				// NotExist is shown as a failure with the check's message.
				status = ((existResult.State == StateResultConst.FoundHere) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
				LogResult(ResourceStrings.ResolveString(-1686450186), ResourceStrings.ResolveString(-1686446480), status, existResult.Message);
			}
			SetMainProgress(progress++);
		}
		SetMainProgress(total);
		form.totalCounter.WinGroups += createdGroups;
		progress = 0;
		total = options.Users.Count;
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		foreach (GaPrincipalInfo account in options.Users)
		{
			// Users whose names are in the exclusion list `ExcludedUserNames` are not created, but they still
			// advance progress.
			if (options.ExcludedUserNames.Find((string excluded) => excluded.Equals(account.Name, StringComparison.OrdinalIgnoreCase)) == null)
			{
				StateResultObject existResult = MainLib.UserExist(account.Name, form.connectInfo);
				if (existResult.State == StateResultConst.NotExist)
				{
					if (createdUsers < userLimit)
					{
						// The account's own password is used, not a generated one, and the account
						// object is passed along with the call.
						StateResultObject createResult = MainLib.CreateUserOnHost(account.Name, account.Password, form.connectInfo, string.IsNullOrEmpty(account.Description) ? ResourceStrings.ResolveString(-1686450238) : account.Description, account, true);
						status = ((createResult.State == StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
						LogResult(ResourceStrings.ResolveString(-1686450645), ResourceStrings.ResolveString(-1686450830), status, createResult.Message);
						LogChildResults(createResult, ResourceStrings.ResolveString(-1686450645), ResourceStrings.ResolveString(-1686450636));
						// Both the result and its children go into `Results`, on top of the
						// entries written by `LogResult` and `LogChildResults`.
						Results.Add(createResult);
						Results.AddRange(createResult.ChildSRO);
						if (createResult.State == StateResultConst.Success)
						{
							// The new entry lets `SaveUserList` and later lookups see this
							// account. Its State is left unset.
							MigrateUserItem migrateUserItem = new MigrateUserItem();
							migrateUserItem.TypeMigr = MigrationUserType.WINDOWS;
							migrateUserItem.Username = account.Name;
							migrateUserItem.Password = account.Password;
							migrateUsers.Add(migrateUserItem);
							createdUsers++;
						}
					}
				}
				else
				{
					status = ((existResult.State == StateResultConst.FoundHere) ? ResourceStrings.ResolveString(-1686468672) : ResourceStrings.ResolveString(-1686468026));
					LogResult(ResourceStrings.ResolveString(-1686450645), ResourceStrings.ResolveString(-1686446480), status, existResult.Message);
				}
			}
			SetMainProgress(progress++);
		}
		SetMainProgress(total);
		form.totalCounter.WinUsers += createdUsers;
		total = options.GroupMemberships.Count;
		progress = 0;
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		foreach (UsersInGroup membership in options.GroupMemberships)
		{
			// A group that is missing on the target, or reported in any state other than
			// FoundHere, gets one not-found row, and none of its members are processed.
			if (MainLib.GroupExist(membership.Group, form.connectInfo).State != StateResultConst.FoundHere)
			{
				LogResult(ResourceStrings.ResolveString(-1686450682), ResourceStrings.ResolveString(-1686446480), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686450607) + membership.Group);
			}
			else
			{
				foreach (string memberName in membership.Users)
				{
					StateResultObject memberResult = MainLib.UserExistInGroup(memberName, membership.Group, form.connectInfo);
					// Only NotExist leads to adding. A member who needs adding but does not exist
					// as a user gets a not-found row and is skipped.
					if (memberResult.State == StateResultConst.NotExist)
					{
						if (MainLib.UserExist(memberName, form.connectInfo).State != StateResultConst.FoundHere)
						{
							LogResult(ResourceStrings.ResolveString(-1686450682), ResourceStrings.ResolveString(-1686450588), ResourceStrings.ResolveString(-1686468014), ResourceStrings.ResolveString(-1686450892) + memberName + ResourceStrings.ResolveString(-1686450572));
							continue;
						}
						StateResultObject addResult = MainLib.AddUserToGroup(memberName, membership.Group, form.connectInfo);
						if (addResult.State != StateResultConst.SkipThis)
						{
							status = ((addResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
							LogResult(ResourceStrings.ResolveString(-1686450682), ResourceStrings.ResolveString(-1686450830), status, addResult.Message + ResourceStrings.ResolveString(-1686469188) + memberName + ResourceStrings.ResolveString(-1686450663) + membership.Group + ResourceStrings.ResolveString(-1686462490));
						}
					}
					else
					{
						// Any other membership state is logged with the check's own message, and
						// shown as success only for FoundHere.
						status = ((memberResult.State != StateResultConst.FoundHere) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						LogResult(ResourceStrings.ResolveString(-1686450682), ResourceStrings.ResolveString(-1686446480), status, memberResult.Message);
					}
				}
			}
			SetMainProgress(progress++);
		}
		SetMainProgress(total);
	}

	/// <summary>
	/// Grants NTFS rights for the FTP entries (`TypePath` 1) that `IIsMan.get_ntfs_info_by_iis`
	/// returns for a folder. Each entry's Windows user or group must exist on the target or be an
	/// internal IIS user; missing ones are noted in the summary. A missing folder returns NotExist.
	/// Otherwise the result is Success even when every grant failed, with the failures as Warning
	/// children.
	/// </summary>
	private StateResultObject ApplyFtpPermissions(MigratePhysDirItem dirItem)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.SkipThis;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686450511) + dirItem.Path;
		string summary = string.Empty;
		bool inherit = false;
		FileSystemRights rights = FileSystemRights.Read;
		string actor = string.Empty;
		string localPath = dirItem.Path;
		string physicalPath = string.Empty;
		// When connected, only the existence test uses the rewritten path. The entries are still
		// looked up with the stored path, and the grants use each entry's own PhysicalPath.
		if (form.isConnected)
		{
			localPath = RemoteIO.ReplaceWindowsDisk(dirItem.Path, form.connectInfo.Srv);
		}
		try
		{
			if (Directory.Exists(localPath))
			{
				List<NtfsOverIIs> entries = IIsMan.get_ntfs_info_by_iis(dirItem.Path);
				bool fullUserRights = options.FullRightsForFtpUsers;
				foreach (NtfsOverIIs entry in entries)
				{
					// Entries whose IIS or Windows actor equals a fixed value are skipped, as are
					// entries with no Windows actor.
					if (entry.IIsActor.Equals(ResourceStrings.ResolveString(-1686470194)) || entry.WindowsActor.Equals(ResourceStrings.ResolveString(-1686470194)))
					{
						continue;
					}
					physicalPath = entry.PhysicalPath;
					actor = entry.WindowsActor;
					if (string.IsNullOrEmpty(actor))
					{
						continue;
					}
					// Users are checked with UserExist and groups with GroupExist, depending on
					// `IIsIsUser`.
					bool actorExists = ((!entry.IIsIsUser) ? (MainLib.GroupExist(actor, form.connectInfo).State == StateResultConst.FoundHere) : (MainLib.UserExist(actor, form.connectInfo).State == StateResultConst.FoundHere));
					if (IIsMan.is_internal_iis_user(actor))
					{
						actorExists = true;
					}
					if (!actorExists)
					{
						summary = summary + ResourceStrings.ResolveString(-1686451931) + actor + ResourceStrings.ResolveString(-1686451915);
						continue;
					}
					try
					{
						// With `FullRightsForFtpUsers`, user entries get a fixed full set of rights that does not
						// include change-permission or take-ownership. Otherwise, read maps to
						// Read and write maps to Modify plus deleting children.
						if (fullUserRights && entry.IIsIsUser)
						{
							rights = FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions;
						}
						else
						{
							// For example, read only gives Read, and read plus write gives Read |
							// Modify | DeleteSubdirectoriesAndFiles. Neither gives no rights, and
							// the grant call is still made for an FTP path.
							rights = (entry.WindowsRead ? FileSystemRights.Read : 0) | (entry.WindowsWrite ? (FileSystemRights.Modify | FileSystemRights.DeleteSubdirectoriesAndFiles) : 0);
						}
						// Only FTP paths are granted here. Site paths are handled by
						// `ApplySitePermissions` and `ApplyPoolPermissions`.
						if (entry.TypePath == 1)
						{
							if (form.isConnected)
							{
								// `inherit` stays false for every grant in this method.
								NtfsLib.RemoteAddDirectorySecurity(form.connectInfo, physicalPath, actor, inherit, rights);
							}
							else
							{
								NtfsLib.LocalAddDirectorySecurity(physicalPath, actor, inherit, rights);
							}
							summary = summary + actor + ResourceStrings.ResolveString(-1686456981) + (entry.WindowsRead ? ResourceStrings.ResolveString(-1686450560) : string.Empty) + (entry.WindowsWrite ? ResourceStrings.ResolveString(-1686450548) : string.Empty) + ResourceStrings.ResolveString(-1686450536);
							result.State = StateResultConst.Success;
						}
					}
					catch (Exception ex)
					{
						// A failed grant becomes a Warning child, and the loop continues with the
						// next entry.
						string warning = ResourceStrings.ResolveString(-1686450461) + physicalPath + ResourceStrings.ResolveString(-1686450450) + actor + ResourceStrings.ResolveString(-1686450434) + ex.Message;
						result.ChildSRO.Add(new StateResultObject(StateResultConst.Warning, warning, null, ResourceStrings.ResolveString(-1686450481)));
					}
				}
				result.State = StateResultConst.Success;
				result.Message = ResourceStrings.ResolveString(-1686451951) + localPath + ResourceStrings.ResolveString(-1686451872) + summary;
				return result;
			}
			result.State = StateResultConst.NotExist;
			result.Message = ResourceStrings.ResolveString(-1686451856) + localPath + ResourceStrings.ResolveString(-1686451841);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686451888) + localPath + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			result.State = StateResultConst.Warning;
			return result;
		}
	}

	/// <summary>
	/// This grants rights on site paths (`TypePath` 0) and is skipped entirely when `UsePoolIdentity` is set.
	/// After at least one grant, a fixed extra account gets Read, plus Modify when `ModifyForExtraAccount` is set. A
	/// missing folder returns Notice.
	/// </summary>
	private StateResultObject ApplySitePermissions(MigratePhysDirItem dirItem)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.SkipThis;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686451779) + dirItem.Path;
		string summary = string.Empty;
		bool inherit = false;
		bool applied = false;
		FileSystemRights rights = FileSystemRights.Read;
		string actor = string.Empty;
		string localPath = dirItem.Path;
		string physicalPath = string.Empty;
		if (form.isConnected)
		{
			localPath = RemoteIO.ReplaceWindowsDisk(dirItem.Path, form.connectInfo.Srv);
		}
		try
		{
			if (Directory.Exists(localPath))
			{
				if (!options.UsePoolIdentity)
				{
					List<NtfsOverIIs> entries = IIsMan.get_ntfs_info_by_iis(dirItem.Path);
					bool fullUserRights = options.FullRightsForSiteUsers;
					bool grantWrite = options.ModifyForExtraAccount;
					foreach (NtfsOverIIs entry in entries)
					{
						// Same skip rule as in `ApplyFtpPermissions`, with the empty-actor check
						// folded into one condition.
						if (entry.IIsActor.Equals(ResourceStrings.ResolveString(-1686470194)) || entry.WindowsActor.Equals(ResourceStrings.ResolveString(-1686470194)) || string.IsNullOrEmpty(entry.WindowsActor))
						{
							continue;
						}
						physicalPath = entry.PhysicalPath;
						actor = entry.WindowsActor;
						bool actorExists = ((!entry.IIsIsUser) ? (MainLib.GroupExist(actor, form.connectInfo).State == StateResultConst.FoundHere) : (MainLib.UserExist(actor, form.connectInfo).State == StateResultConst.FoundHere));
						if (IIsMan.is_internal_iis_user(actor))
						{
							actorExists = true;
						}
						if (actorExists)
						{
							if (fullUserRights && entry.IIsIsUser)
							{
								rights = FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions;
							}
							else
							{
								rights = (entry.WindowsRead ? FileSystemRights.Read : 0) | (entry.WindowsWrite ? (FileSystemRights.Modify | FileSystemRights.DeleteSubdirectoriesAndFiles) : 0);
							}
							// Only site paths (`TypePath` 0) are granted. `applied` records that
							// at least one grant was attempted, which enables the extra-account
							// grant after the loop.
							if (entry.TypePath == 0)
							{
								applied = true;
								// These grants have no per-entry catch. An exception from one ends
								// the method through the outer catch with Warning, and later
								// entries are not processed.
								if (form.isConnected)
								{
									NtfsLib.RemoteAddDirectorySecurity(form.connectInfo, physicalPath, actor, inherit, rights);
								}
								else
								{
									NtfsLib.LocalAddDirectorySecurity(physicalPath, actor, inherit, rights);
								}
								summary = summary + actor + ResourceStrings.ResolveString(-1686456981) + (entry.WindowsRead ? ResourceStrings.ResolveString(-1686450560) : string.Empty) + (entry.WindowsWrite ? ResourceStrings.ResolveString(-1686450548) : string.Empty) + ResourceStrings.ResolveString(-1686450536);
							}
						}
					}
					try
					{
						if (applied)
						{
							// The extra account gets Read, or Read | Modify with
							// `ModifyForExtraAccount`. Unlike user entries, it is not given
							// DeleteSubdirectoriesAndFiles here.
							rights = FileSystemRights.Read | (grantWrite ? FileSystemRights.Modify : 0);
							if (form.isConnected)
							{
								// The remote call passes the stored path with the connection info.
								// The local call passes `localPath`, which equals the stored path
								// when not connected.
								NtfsLib.RemoteAddDirectorySecurity(form.connectInfo, dirItem.Path, ResourceStrings.ResolveString(-1686451828), inherit, rights);
							}
							else
							{
								NtfsLib.LocalAddDirectorySecurity(localPath, ResourceStrings.ResolveString(-1686451828), inherit, rights);
							}
							summary = summary + ResourceStrings.ResolveString(-1686451742) + (grantWrite ? ResourceStrings.ResolveString(-1686450548) : string.Empty) + ResourceStrings.ResolveString(-1686450536);
						}
					}
					catch (Exception ex)
					{
						string warning = ResourceStrings.ResolveString(-1686450461) + localPath + ResourceStrings.ResolveString(-1686451714) + ex.Message;
						result.ChildSRO.Add(new StateResultObject(StateResultConst.Warning, warning, null, ResourceStrings.ResolveString(-1686450481)));
					}
				}
				// With `UsePoolIdentity` set, the folder check still runs and the result is
				// Success with an empty summary.
				result.State = StateResultConst.Success;
				result.Message = result.Message + ResourceStrings.ResolveString(-1686448115) + summary;
				return result;
			}
			// `ApplyPermissions` shows the Notice state for a missing folder with the failure
			// wording.
			result.State = StateResultConst.Notice;
			result.Message += ResourceStrings.ResolveString(-1686452185);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686452161) + localPath + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			result.State = StateResultConst.Warning;
			return result;
		}
	}

	/// <summary>
	/// Each pool entry grants rights to the pool's identity, named from a fixed prefix plus the
	/// pool name, on site paths. With `ModifyForPoolIdentities`, Modify is always added.
	/// </summary>
	private StateResultObject ApplyPoolPermissions(MigratePhysDirItem dirItem)
	{
		StateResultObject result = new StateResultObject(StateResultConst.None, string.Empty, null, string.Empty);
		result.State = StateResultConst.SkipThis;
		result.ItemDescription = SysAppInfo.GetMethodName();
		result.Message = ResourceStrings.ResolveString(-1686452120) + dirItem.Path;
		string summary = string.Empty;
		bool inherit = false;
		FileSystemRights rights = FileSystemRights.Read;
		string localPath = dirItem.Path;
		if (form.isConnected)
		{
			localPath = RemoteIO.ReplaceWindowsDisk(dirItem.Path, form.connectInfo.Srv);
		}
		try
		{
			if (Directory.Exists(localPath))
			{
				List<NtfsOverIIs> entries = IIsMan.get_ntfs_info_by_iis(dirItem.Path);
				foreach (NtfsOverIIs entry in entries)
				{
					// Every entry is used, with no actor or existence checks. For example,
					// WindowsRead false and WindowsWrite true with the option off give Modify
					// alone. WindowsRead true with the option on gives Read | Modify.
					rights = (entry.WindowsRead ? FileSystemRights.Read : 0);
					if (options.ModifyForPoolIdentities)
					{
						rights |= FileSystemRights.Modify;
					}
					else
					{
						rights = (entry.WindowsWrite ? (rights | FileSystemRights.Modify) : rights);
					}
					try
					{
						if (entry.TypePath == 0)
						{
							if (form.isConnected)
							{
								// Both the remote and the local call use the stored path, not
								// `localPath`.
								NtfsLib.RemoteAddDirectorySecurity(form.connectInfo, dirItem.Path, ResourceStrings.ResolveString(-1686452159) + entry.Pool, inherit, rights);
							}
							else
							{
								NtfsLib.LocalAddDirectorySecurity(dirItem.Path, ResourceStrings.ResolveString(-1686452159) + entry.Pool, inherit, rights);
							}
							// The write marker in the summary follows `ModifyForPoolIdentities`,
							// not whether Modify came from WindowsWrite.
							summary = summary + ResourceStrings.ResolveString(-1686452142) + entry.Pool + ResourceStrings.ResolveString(-1686452059) + (options.ModifyForPoolIdentities ? ResourceStrings.ResolveString(-1686450548) : string.Empty) + ResourceStrings.ResolveString(-1686450536);
							// A later entry's failure does not undo this state.
							result.State = StateResultConst.Success;
						}
					}
					catch (Exception ex)
					{
						string warning = ResourceStrings.ResolveString(-1686450461) + localPath + ResourceStrings.ResolveString(-1686452048) + entry.Pool + ResourceStrings.ResolveString(-1686450434) + ex.Message;
						result.ChildSRO.Add(new StateResultObject(StateResultConst.Warning, warning, null, ResourceStrings.ResolveString(-1686452092)));
					}
				}
				// An existing folder with no granted entry keeps SkipThis, and `ApplyPermissions`
				// then writes no summary row for it.
				result.Message = result.Message + ResourceStrings.ResolveString(-1686448115) + summary;
				return result;
			}
			result.State = StateResultConst.Notice;
			result.Message += ResourceStrings.ResolveString(-1686452185);
			return result;
		}
		catch (Exception ex)
		{
			result.Message = ResourceStrings.ResolveString(-1686452066) + localPath + ResourceStrings.ResolveString(-1686452564) + ex.ToString();
			result.Result = ex;
			result.TypeResult = ex.GetType();
			result.State = StateResultConst.Warning;
			return result;
		}
	}

	/// <summary>
	/// The IIS-to-NTFS path table is built from the current site list before any directory is
	/// processed. For each folder, FTP rights are applied when FTP is selected. Site rights apply
	/// when `UsePoolIdentity` is off and sites are selected. Pool rights apply when `UsePoolIdentity` is on.
	/// </summary>
	private void ApplyPermissions()
	{
		string status = ResourceStrings.ResolveString(-1686468672);
		string message = string.Empty;
		int total = 0;
		int progress = 0;
		string methodName = SysAppInfo.GetMethodName();
		// Rebuilds the IIS helper's shared path table, a static field, from the web sites only.
		// The assignment replaces any earlier table.
		IIsMan.iis_meta_ntfs_paths = IIsMan.get_all_ntfs_from_iis(options.WebSites, form.connectInfo);
		LogResult(ResourceStrings.ResolveString(-1686452017), ResourceStrings.ResolveString(-1686446480), status, ResourceStrings.ResolveString(-1686452008) + IIsMan.iis_meta_ntfs_paths.Count);
		// `physDirs` must already be filled by `CreatePhysicalDirectories`. If that stage returned
		// early, the list is empty and only the two count rows are logged.
		total = physDirs.Count;
		message = ResourceStrings.ResolveString(-1686451455) + total;
		LogResult(ResourceStrings.ResolveString(-1686452017), ResourceStrings.ResolveString(-1686446480), status, message);
		UpdateControl(form.mainProgress, new object[2] { 0, total });
		SetMainProgress(progress);
		// One ServerManager stays open for the whole loop and is disposed after it.
		using (ServerManager serverManager = IIsMan.get_valid_server_manager(form.connectInfo))
		{
			serverManager.GetApplicationHostConfiguration();
			foreach (MigratePhysDirItem dirItem in physDirs)
			{
				// When FTP is selected, FTP rights run for every folder, whether it came from a
				// web site or an FTP site.
				if (options.MigrateFtp)
				{
					StateResultObject ftpResult = ApplyFtpPermissions(dirItem);
					// Any state other than Success, including Notice and NotExist, is logged with
					// the failure wording.
					status = ((ftpResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
					if (ftpResult.State != StateResultConst.SkipThis)
					{
						LogResult(ResourceStrings.ResolveString(-1686451345), ResourceStrings.ResolveString(-1686452290), status, ftpResult.Message);
					}
					LogChildResults(ftpResult, ResourceStrings.ResolveString(-1686451345), ResourceStrings.ResolveString(-1686452398));
				}
				// Each folder gets either site rights or pool rights: pool rights with
				// `UsePoolIdentity`, site rights otherwise and only when sites are selected.
				if (!options.UsePoolIdentity)
				{
					if (options.MigrateWebSites)
					{
						StateResultObject siteResult = ApplySitePermissions(dirItem);
						status = ((siteResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
						if (siteResult.State != StateResultConst.SkipThis)
						{
							LogResult(ResourceStrings.ResolveString(-1686451332), ResourceStrings.ResolveString(-1686452290), status, siteResult.Message);
						}
						LogChildResults(siteResult, ResourceStrings.ResolveString(-1686451332), ResourceStrings.ResolveString(-1686452398));
					}
				}
				else
				{
					StateResultObject poolResult = ApplyPoolPermissions(dirItem);
					status = ((poolResult.State != StateResultConst.Success) ? ResourceStrings.ResolveString(-1686468026) : ResourceStrings.ResolveString(-1686468672));
					if (poolResult.State != StateResultConst.SkipThis)
					{
						LogResult(ResourceStrings.ResolveString(-1686451379), ResourceStrings.ResolveString(-1686452290), status, poolResult.Message);
					}
					LogChildResults(poolResult, ResourceStrings.ResolveString(-1686451379), ResourceStrings.ResolveString(-1686452398));
				}
				SetMainProgress(progress++);
			}
		}
		SetMainProgress(total);
	}

	/// <summary>
	/// The worker's body. It seeds `migrateUsers` from `form.migrateItems`, then runs the stages in
	/// an order the shared state depends on: users and passwords must exist before defaults are
	/// written and pools get identities, and `physDirs` must be filled before permissions. After
	/// each stage group it logs the absolute change in managed memory and forces a collection. It
	/// ends by setting `stopRequested` and calling `form.MigrationFinished` on the worker thread.
	/// </summary>
	private void Run()
	{
		// GetTotalMemory with true waits for a collection before measuring. The first figure
		// covers the defaults and certificate stages together.
		long memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		SetSubProgress(2);
		// Added without the duplicate check that later merges use.
		migrateUsers.AddRange(form.migrateItems);
		CollectDefaults();
		SetSubProgress(5);
		MigrateCertificates();
		SetSubProgress(10);
		long memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		// Math.Abs hides whether memory rose or fell. For example, a change of 3,500,000 bytes is
		// logged as 3417 KB and 3 MB, both from integer division.
		long memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		string memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		MigrateUsers();
		SetSubProgress(20);
		ApplyDefaults();
		SetSubProgress(25);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		CreatePhysicalDirectories();
		SetSubProgress(30);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		MigratePools();
		SetSubProgress(40);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		MigrateFtp();
		SetSubProgress(50);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		MigrateSites();
		SetSubProgress(70);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		MigrateAccounts();
		SetSubProgress(80);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		ApplyPermissions();
		SetSubProgress(90);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		memoryBefore = GC.GetTotalMemory(forceFullCollection: true);
		SaveUserList();
		SetSubProgress(98);
		memoryAfter = GC.GetTotalMemory(forceFullCollection: true);
		memoryDelta = Math.Abs(memoryAfter - memoryBefore);
		memoryInfo = ResourceStrings.ResolveString(-1686451362) + memoryDelta / 1024 + ResourceStrings.ResolveString(-1686462575) + memoryDelta / 1048576 + ResourceStrings.ResolveString(-1686462490);
		LogResult(ResourceStrings.ResolveString(-1686451273), ResourceStrings.ResolveString(-1686452975), ResourceStrings.ResolveString(-1686468672), memoryInfo);
		GC.Collect();
		SetSubProgress(100);
		bool lockTaken = false;
		object lockObject = null;
		try
		{
			Monitor.Enter(lockObject = syncRoot, ref lockTaken);
			// Setting the flag here makes `IsRunning` return false as soon as the stages finish,
			// before the thread itself stops.
			stopRequested = true;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(lockObject);
			}
		}
		// Called directly on the worker thread, not through Invoke.
		form.MigrationFinished();
	}
}
