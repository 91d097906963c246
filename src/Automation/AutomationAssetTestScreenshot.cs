/*
 * Captures a screenshot to a path built from PathFormat, after replacing the {temp}, {date},
 * {version} and {turn} tokens. It creates the target directory when it is missing. The code waits
 * for the end of a frame before requesting the capture and again afterwards.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using Cyrotor.Mercury.Interop;
    using System;
    using System.Collections;
    using System.IO;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestScreenshot", menuName="Mercury/Production/AutomationTest/Screenshot")]
    public class AutomationAssetTestScreenshot : AutomationAssetTest
    {
        [Tooltip("The output path of the screenshot. Format predefined string are replaced : \n{temp} : the application temp directory.\n{date} : the date yyyy-MM-dd-hh-mm-ss.\n{version} : version id.\n{turn} : turn index.\n")]
        public string PathFormat = "{temp}Screenshot_{date}.png";
        public static readonly string TempFormat = "{temp}";
        public static readonly string DateFormat = "{date}";
        public static readonly string VersionFormat = "{version}";
        public static readonly string TurnFormat = "{turn}";

        public override IEnumerator DoTest()
        {
            // Wait that ui is already prepare to draw
            yield return new WaitForEndOfFrame();

            // process output path with format
            string path = this.PathFormat;
            path = path.Replace(TempFormat, Cyrotor.Framework.Application.TempDirectory);
            // hh is the 12-hour hour in .NET custom formats, so 14:05:09 is written as 02-05-09.
            path = path.Replace(DateFormat, System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"));
            path = path.Replace(VersionFormat, Cyrotor.Framework.Application.Version.ToString());
            // The turn is read from the game snapshot only when the token is present, so paths
            // without {turn} never touch it.
            if (path.Contains(TurnFormat))
            {
                path = path.Replace(TurnFormat, Snapshots.GameSnapshot.PresentationData.CurrentTurn.ToString());
            }

            //create path if required.
            var directory = System.IO.Path.GetDirectoryName(path);
            // GetDirectoryName gives an empty result for a bare file name, and then nothing is
            // created. CreateDirectory also creates any missing parent directories.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Take the screenshot
            ScreenCapture.CaptureScreenshot(path);

            // wait it is complete
            yield return new WaitForEndOfFrame();
        }
    }
}
