// Stand-in for the Quantum Console asset's QFSW.QC.QuantumConsole: the in-game developer console.
// Instance is the console in the scene (none unless a scene adds one); Activate and Deactivate open
// and close it and raise OnActivate / OnDeactivate, as the real console does when toggled.
using System;
using UnityEngine;

namespace QFSW.QC
{
    public class QuantumConsole : MonoBehaviour
    {
        public static QuantumConsole Instance { get; private set; }

        public event Action OnActivate;

        public event Action OnDeactivate;

        public void Activate()
        {
            OnActivate?.Invoke();
        }

        public void Deactivate()
        {
            OnDeactivate?.Invoke();
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
