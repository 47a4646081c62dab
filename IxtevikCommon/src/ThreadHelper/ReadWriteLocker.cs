/*
 * Takes a reader or writer lock on a given ReaderWriterLock in its constructor and releases it in
 * Unlock or Dispose, so a using block holds the lock for its body. If acquiring times out, the
 * ApplicationException is either rethrown or, with throwException false, ignored, leaving the
 * object without the lock, which IsLockHeld then reports. Unlock releases at most once per object
 * because it drops the lock reference afterwards.
 */
namespace Ixtevik.Common.ThreadHelper
{
    using System;
    using System.Threading;

    // http://www.atmarkit.co.jp/fdotnet/dotnettips/948rwlatrandissue/rwlatrandissue.html
    // http://msdn.microsoft.com/en-us/library/system.threading.readerwriterlock(v=vs.110).aspx#Examples
    public class ReadWriteLocker : IDisposable
    {
        private ReaderWriterLock lockObject_;       // The ReaderWriterLock object
        private LockType lockType_;                 // The type of lock
        private bool disposed_ = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="lockObject"></param>
        /// <param name="type"></param>
        /// <param name="timeoutValue"></param>
        /// <param name="throwException"></param>
        public ReadWriteLocker(ReaderWriterLock lockObject, LockType type = LockType.Reader, int timeoutValue = Timeout.Infinite, bool throwException = true)
        {
            this.lockObject_ = lockObject;
            // Kept so that Unlock and IsLockHeld check and release the same kind of lock that was
            // taken.
            this.lockType_ = type;

            try
            {
                // Wait for a lock
                if (lockObject_ != null)
                {
                    // A null lock, or a type that is neither Reader nor Writer, acquires nothing.
                    if (type == LockType.Reader)
                    {
                        // The timeout is in milliseconds; Timeout.Infinite waits without limit,
                        // and an expired wait throws ApplicationException.
                        lockObject_.AcquireReaderLock(timeoutValue);
                    }
                    else if (type == LockType.Writer)
                    {
                        lockObject_.AcquireWriterLock(timeoutValue);
                    }
                }
            }
            catch (ApplicationException)
            {
                // With throwException false the constructor returns without the lock, and the
                // caller is left to check IsLockHeld.
                if (throwException == true)
                {
                    // Rethrow the exception; applications may wish to handle this case.
                    throw;
                }
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~ReadWriteLocker()
        {
            // ReaderWriterLock ownership belongs to a thread, and the held checks in Unlock look
            // at the thread that runs them.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソース解放処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // disposed_ makes later Dispose calls skip Unlock.
            if (this.disposed_ == false)
            {
                Unlock();
                this.disposed_ = true;
            }
        }

        /// <summary>
        /// 明示的なアンロック
        /// </summary>
        public void Unlock()
        {
            // Release the lock and reset the reference
            if (lockObject_ != null)
            {
                try
                {
                    // Held is checked first because releasing a lock the thread does not hold
                    // throws ApplicationException; that exception is also caught below.
                    if (this.lockType_ == LockType.Reader && this.lockObject_.IsReaderLockHeld == true)
                    {
                        lockObject_.ReleaseReaderLock();
                    }
                    else if (this.lockType_ == LockType.Writer && this.lockObject_.IsWriterLockHeld == true)
                    {
                        lockObject_.ReleaseWriterLock();
                    }
                }
                catch (ApplicationException)
                {
                    // Do nothing
                }

                // Clearing the reference makes later Unlock and Dispose calls do nothing and makes
                // IsLockHeld return false.
                lockObject_ = null;
            }
        }

        /// <summary>
        /// インスタンスがロックしているか
        /// </summary>
        public bool IsLockHeld
        {
            get
            {
                bool retStatus = false;
                // After Unlock, or with a null lock from the start, this reports false.
                if (this.lockObject_ == null)
                {
                    return retStatus;
                }

                if (this.lockType_ == LockType.Reader && this.lockObject_.IsReaderLockHeld == true)
                {
                    retStatus = true;
                }
                else if (this.lockType_ == LockType.Writer && this.lockObject_.IsWriterLockHeld == true)
                {
                    retStatus = true;
                }

                return retStatus;
            }
        }
    }
}
