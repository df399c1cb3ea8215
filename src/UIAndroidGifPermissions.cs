/*
 * Gates GIF recording in endless mode behind Android's external-storage write permission. On
 * enable, the disabled panel and message appear when recording isn't possible. A click turns
 * recording on at once if the permission is already held; otherwise a translated explanation
 * dialog is shown, and closing it triggers the permission request. The request result then
 * switches recording on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAndroidGifPermissions : MonoBehaviour
{
	public GameObject m_gifDisabledPanel;

	public GameObject m_gifDisableMsg;

	private void OnEnable()
	{
		if (!CaptureManager.Inst.CanRecordGif())
		{
			this.m_gifDisabledPanel.SetActive(true);
			this.m_gifDisableMsg.SetActive(true);
		}
		else
		{
			// The message object is left in whatever state it already had.
			this.m_gifDisabledPanel.SetActive(false);
		}
	}

	public void OnClick()
	{
		if (PermissionsManager.IsPermissionGranted(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE))
		{
			CaptureManager.Inst.RecordGifInEndless(true);
			this.m_gifDisableMsg.SetActive(false);
		}
		else
		{
			this.ShowPermissionDialog();
		}
	}

	public void ShowPermissionDialog()
	{
		string title = LanguageManager.Inst.GetTranslation("ID_PermissionTitle");
		string message = LanguageManager.Inst.GetTranslation("ID_PermissionMsg");
		AndroidMessage androidMessage = AndroidMessage.Create(title, "One More Jump " + message);
		// Any dialog result, including dismissal, leads on to the permission request.
		androidMessage.ActionComplete += this.onPermissionWarningClose;
	}

	private void onPermissionWarningClose(AndroidDialogResult result)
	{
		SA_Singleton<PermissionsManager>.Instance.RequestPermissions(new AN_ManifestPermission[]
		{
			AN_ManifestPermission.WRITE_EXTERNAL_STORAGE
		});
		PermissionsManager.ActionPermissionsRequestCompleted += this.HandleActionPermissionsRequestCompleted;
	}

	private void HandleActionPermissionsRequestCompleted(AN_GrantPermissionsResult res)
	{
		// Unsubscribing first means each request is handled once and repeated dialog cycles don't
		// stack handlers.
		PermissionsManager.ActionPermissionsRequestCompleted -= this.HandleActionPermissionsRequestCompleted;
		foreach (KeyValuePair<AN_ManifestPermission, AN_PermissionState> permission in res.RequestedPermissionsState)
		{
			// Only the storage entry is acted on; other entries in the result are ignored.
			if (permission.Key == AN_ManifestPermission.WRITE_EXTERNAL_STORAGE)
			{
				if (AN_PermissionState.Granted == permission.Value)
				{
					CaptureManager.Inst.RecordGifInEndless(true);
					this.m_gifDisableMsg.SetActive(false);
				}
				else
				{
					// On denial the message stays visible.
					CaptureManager.Inst.RecordGifInEndless(false);
				}
			}
		}
	}
}
