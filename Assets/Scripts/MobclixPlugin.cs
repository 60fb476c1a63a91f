/*
 * Wraps static methods of an Android Java activity class that show and hide banner and rectangle
 * ads. Each call forwards by method name. Dispose releases the Java class reference, so no calls
 * should follow it.
 */
using System;
using UnityEngine;

public class MobclixPlugin : IDisposable
{

    AndroidJavaClass cls_MobclixPluginActivity = new AndroidJavaClass("com.unity3d.MobclixPlugin.MobclixPluginActivity");
    public bool m_adShowing = true;

    public MobclixPlugin()
    {
    }

    public void ShowBannerAd() 
    {
        cls_MobclixPluginActivity.CallStatic("ShowBannerAd");
    }

    public void HideBannerAd() 
    {
        cls_MobclixPluginActivity.CallStatic("HideBannerAd");
    }

    public void ShowRectangleAd()
    {
        cls_MobclixPluginActivity.CallStatic("ShowRectangleAd");
    }

    public void HideRectangleAd()
    {
        cls_MobclixPluginActivity.CallStatic("HideRectangleAd");
    }

    public void Dispose() 
    {
        cls_MobclixPluginActivity.Dispose();
    }

}
