using System;
using System.Runtime.InteropServices;
using Xunit;

// SolvodexJNI calls reaching the device library's stand-in and coming back.
public class NativeBridgeTests
{
    [Fact]
    public void SharedPreferencesKeepWhatWasSetPerFileAndKey()
    {
        SolvodexJNI.SharedPreferencesSetInt("dpnruntimeinfo", "runonce", 1);
        Assert.Equal(1, SolvodexJNI.SharedPreferencesGetInt("dpnruntimeinfo", "runonce"));
        Assert.Equal(0, SolvodexJNI.SharedPreferencesGetInt("other", "runonce"));
        SolvodexJNI.SharedPreferencesRemove("dpnruntimeinfo", "runonce");
        Assert.Equal(0, SolvodexJNI.SharedPreferencesGetInt("dpnruntimeinfo", "runonce"));
    }

    [Fact]
    public void ReturnedStringsArriveAndAreFreedByTheCaller()
    {
        IntPtr url = SolvodexJNI.GetEncryptUrl("http://m.api.example/rom/getClass", "1", "1.0.0");
        Assert.Equal("http://m.api.example/rom/getClass", Marshal.PtrToStringAnsi(url));
        SolvodexJNI.ReleasePointerMemory(url);
    }
}
