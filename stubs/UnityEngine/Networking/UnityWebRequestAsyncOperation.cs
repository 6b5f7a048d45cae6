// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (Unity engine): what SendWebRequest
// returns; isDone turns true (from the HTTP task's thread) once the answer or the failure is in.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }

        internal void Finish()
        {
            m_IsDone = true;
        }
    }
}
