// The native link and app settings, answered by the device stand-in as a real device.
using System;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;
using UnityEngine;
using Xunit;

public class NativeTests : GameTest {
	public NativeTests () { QUALARO_NativeLink.Init (); }

	[Fact]
	public void BundleVersionIsReadFromTheDeviceOnce () {
		Assert.Equal ("1.0.0", AppSettings.bundleVersionCode);
		Environment.SetEnvironmentVariable ("APP_VERSION", "9.9.9");
		try {
			Assert.Equal ("9.9.9", QUALARO_NativeLink.GetModule<QUALARO_SystemModule> ().GetVersionName ());
			Assert.Equal ("1.0.0", AppSettings.bundleVersionCode);
		} finally { Environment.SetEnvironmentVariable ("APP_VERSION", null); }
	}

	[Fact]
	public void SettingsKeepTheirDefaultsAndSurviveARestart () {
		Assert.Equal (-1, AppSettings.userId);
		Assert.Equal (new[] { 0.5f, 0.5f, 0.8f }, new[] { AppSettings.bgmVolume, AppSettings.seVolume, AppSettings.voiceVolume });
		AppSettings.userId = 42;
		AppSettings.bgmVolume = 0.25f;
		PlayerPrefs.Save ();
		EngineLoop.Reset ();
		Assert.Equal (42, AppSettings.userId);
		Assert.Equal (new[] { 0.25f, 0.5f, 0.8f }, new[] { AppSettings.bgmVolume, AppSettings.seVolume, AppSettings.voiceVolume });
	}

	[Fact]
	public void DeviceIsNotCustom () {
		Assert.False (QUALARO_NativeLink.GetModule<QUALARO_SystemModule> ("SYSTEM").IsCustomDevice ());
	}

	[Fact]
	public void PermissionRequestCallsBackWithTheGrant () {
		int? grant = null;
		QUALARO_NativeLink.GetModule<QUALARO_SystemModule> ().RequestPermission (NativePermission.READ_EXTERNAL_STORAGE, (p, r) => grant = r);
		Assert.Null (grant);
		EngineLoop.RunUntilIdle ();
		Assert.Equal (0, grant);
	}

	[Fact]
	public void RefusedPermissionRequestIsNotAGrant () {
		int? grant = null;
		QUALARO_NativeLink.GetModule<QUALARO_SystemModule> ().RequestPermission ((NativePermission)99, (p, r) => grant = r);
		EngineLoop.RunUntilIdle ();
		Assert.Equal (-1, grant);
	}

	[Fact]
	public void UnpaidPurchaseFailsAndLeavesNoReceipt () {
		QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule> ("STORE");
		QUALARO_LinkObject reply = null;
		store.Purchase ("android.test.purchased", QUALARO_StoreModule.ItemType.INAPP, p => reply = p);
		EngineLoop.RunUntilIdle ();
		Assert.True (reply.isError);
		Assert.Equal ("", store.GetReceipt ());
	}

	[Fact]
	public void ShareCallsBackSuccessAndPrintsTheMessage () {
		QUALARO_NativeLink.AddModule<QUALARO_SocialModule> ();
		QUALARO_LinkObject reply = null;
		QUALARO_NativeLink.GetModule<QUALARO_SocialModule> ().Share ("Stage 3 cleared!", null, null, p => reply = p);
		EngineLoop.RunUntilIdle ();
		Assert.True (reply.isSuccess);
		Assert.Contains ("Stage 3 cleared!", Output);
	}
}
