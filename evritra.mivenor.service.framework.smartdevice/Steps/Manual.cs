/*
 * Shows a two-button message box built from the step's arguments and records the step as passed or
 * failed by the returned value. The image path and the button labels are optional and fall back to
 * empty.
 */
using evritra.mivenor.service.framework.services;
using System.Collections.Generic;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class Manual : BaseStep
    {
        public override void Run()
        {
            string prompt = Info.Args.PromptText.ToString();
            string imagePath = string.Empty;
            if (Info.Args.Image != null)
            {
                imagePath = Info.Args.Image.ToString();
            }
            List<string> btnContentList = new List<string>();
            if (Info.Args.ButtonContent != null)
            {
                foreach (string item in Info.Args.ButtonContent)
                {
                    btnContentList.Add(item);
                }
            }
            // Only a return value of 1 counts as passed; every other value marks the step failed.
            Result result = MessageBoxHelper.Instance.MessageBox(Info.Name, prompt, ButtonStyle.Two, btnContentList.ToArray(), imagePath) == 1
                ? Result.Passed
                : Result.Failed;
            Log.AddResult(Name, result);
        }
    }
}
