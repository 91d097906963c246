/*
 * Matches typed text against configured codes in a rolling buffer and, on a match, sends the
 * code's message name with its string parameter to this GameObject. The buffer is cleared after a
 * match and trimmed to the longest code's length.
 */
using Cyrotor;
using UnityEngine;

public class CheatCodeListener : MonoBehaviour
{
  #region Cheat

  [System.Serializable]
  public struct Cheat
  {
    public string CheatCode;
    public string MessageName;
    public string MessageParam;
  }

  [SerializeField]
  private Cheat[] cheats;

  #endregion Cheat



  #region Fields

  [SerializeField]
  private bool verbose;

  private string currentTypedCode;

  #endregion Fields



  #region MonoBehaviour methods

  protected virtual void Update()
  {
    string inputString = (Input.anyKeyDown) ? Input.inputString : string.Empty;
    if (inputString.Length > 0)
    {
      this.currentTypedCode += inputString;

      int sizeCheatMaxSize = 0;

      for (int cheatIndex = 0; cheatIndex < this.cheats.Length; ++cheatIndex)
      {
        sizeCheatMaxSize = System.Math.Max(sizeCheatMaxSize, this.cheats[cheatIndex].CheatCode.Length);

        if (this.currentTypedCode.Contains(this.cheats[cheatIndex].CheatCode))
        {
          if (this.verbose)
          {
            Diagnostics.Log(string.Format("[{0}]/[{1}] send message [{2}] with param [{3}]", this.GetType(), this.gameObject.name,  this.cheats[cheatIndex].MessageName, this.cheats[cheatIndex].MessageParam));
          }

          this.currentTypedCode = string.Empty;

          // SendMessage calls the named method on every MonoBehaviour of this GameObject, passing
          // MessageParam as its argument.
          this.SendMessage(this.cheats[cheatIndex].MessageName, this.cheats[cheatIndex].MessageParam);
        }
      }

      // Keeping only the last characters lets a code typed over several frames still match while
      // the buffer stays bounded.
      if (this.currentTypedCode.Length > sizeCheatMaxSize)
      {
        this.currentTypedCode = this.currentTypedCode.Substring(this.currentTypedCode.Length - sizeCheatMaxSize);
      }
    }
  }

  #endregion MonoBehaviour methods
}
