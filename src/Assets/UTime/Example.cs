/*
 * Requests the network UTC time and checks the connection when the component starts. The time
 * callback shows either the UTC and local time or the error text in the Time label. The connection
 * result is only logged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.UTime
{
    public class Example : MonoBehaviour
    {
        public Text Time;

        public void Start()
        {
            UTime.GetUtcTimeAsync(OnTimeReceived);

            UTime.HasConnection((connection) =>
            {
                Debug.Log("Connection: " + connection);
            });
        }

        private void OnTimeReceived(bool success, string error, DateTime time)
        {
            if (success)
            {
                // On success, the text shows the received time as UTC and converted to the
                // device's local zone.
                Time.text = String.Format("Network time (UTC+0) = {0}\nTo local time = {1}", time, time.ToLocalTime());
            }
            else
            {
                Time.text = error;
            }
        }
    }
}
