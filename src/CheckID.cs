/*
 * Component holding an inspector-editable list of allowed Android device strings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
    public class CheckID : MonoBehaviour 
    {
        public List<string> allowedAndroidDevice = new List<string>();
        
        void Start()
        {
        }
    }
}
