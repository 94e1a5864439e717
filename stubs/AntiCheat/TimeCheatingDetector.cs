// Stand-in for Anti-Cheat Toolkit's TimeCheatingDetector (CodeStage.AntiCheat.Detectors): the device clock is trusted, no cheat is reported.
using System;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
    public class TimeCheatingDetector
    {
        static readonly TimeCheatingDetector _instance = new TimeCheatingDetector();

        public static TimeCheatingDetector Instance { get { return _instance; } }

        public bool IsCheckingForCheat { get; private set; }

        // Answers at once with cheat = false; errorCallback is for a failed online time request, which never happens here.
        public void ForceCheck(UnityAction<bool> checkCallback, Action errorCallback)
        {
            IsCheckingForCheat = true;
            try { checkCallback?.Invoke(false); }
            finally { IsCheckingForCheat = false; }
        }
    }
}
