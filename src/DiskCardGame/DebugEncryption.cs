/*
 * Debug UI that runs the text in one input field through SimpleCryptoUtil's Encrypt or Decrypt.
 * The other field supplies the cipher key, and the result is written into a third field.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
    public class DebugEncryption : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField textInput;

        [SerializeField]
        private TMP_InputField cipherInput;

        [SerializeField]
        private TMP_InputField outputText;

        public void Encrypt()
        {
            outputText.text = SimpleCryptoUtil.Encrypt(textInput.text, cipherInput.text);
        }

        public void Decrypt()
        {
            outputText.text = SimpleCryptoUtil.Decrypt(textInput.text, cipherInput.text);
        }
    }
}
