using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton holding a purchase-wait flag; BuyingProgress polls it every half
/// second.
/// </summary>
public class PluginManagerClass
{
    private static PluginManagerClass inst;
    public static PluginManagerClass Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new PluginManagerClass();
                inst.Init();
            }
            return inst;
        }
    }
    public bool isWaitResult = false;

    private string packetNameLevels = "com.example.game.no_ad";

    private void Init()
    {
    }

    public IEnumerator BuyingProgress()
    {
        var startTime = Time.timeSinceLevelLoad;
        // Stops when the flag is already false or about 3 seconds of level time have passed;
        // either way, the flag ends false.
        while (PluginManagerClass.Instance.isWaitResult && startTime + 3 > Time.timeSinceLevelLoad)
        {
            yield return new WaitForSeconds(0.5f);
        }
        PluginManagerClass.Instance.isWaitResult = false;
    }
}
