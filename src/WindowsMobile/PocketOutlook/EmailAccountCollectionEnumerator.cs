/*
 * Walks an EmailAccountCollection by position. The position starts at -1, MoveNext advances it
 * while another account remains, and Current reads the collection's int indexer at that position.
 */
namespace InTheHand.WindowsMobile.PocketOutlook
{
	using System.Collections;

	/// <summary>
	/// Provides the functionality to iterate through the <see cref="EmailAccount"/>'s in <see cref="EmailAccountCollection"/>.
	/// </summary>
	internal class EmailAccountCollectionEnumerator : IEnumerator
    {
        private EmailAccountCollection mCollection;
        private int mPosition = -1;
        
        internal EmailAccountCollectionEnumerator(EmailAccountCollection collection)
        {
            mCollection = collection;
        }
        
        public void Reset()
        {
            mPosition = -1;
        }
        
        public object Current
        {
            get { return mCollection[mPosition]; }
        }
        
        public bool MoveNext()
        {
            // For example, with Count 3 the positions run 0, 1, 2. At 2 the test 2 < 2 fails, so
            // MoveNext returns false and the position stays put.
            if(mPosition < mCollection.Count-1)
            {
                mPosition++;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
