/*
 * Lazily creates one process-wide instance, which in turn creates and hands out a single
 * ClientRoot built from the first NoahClient passed to GetClientRoot. Instance and GetClientRoot
 * lock the same static object.
 */
using System;
using System.Runtime.CompilerServices;

namespace Privevex.Noah.ClientCore
{
    public class NoahClientSingleton
    {
        private ClientRoot m_Root = null;
        /// <summary>
        /// Volatile, so the unlocked first check in Instance sees a fully constructed object.
        /// </summary>
        private static volatile NoahClientSingleton instance = null;
        private static object locker = new Object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private NoahClientSingleton()
        {
        }

        public static NoahClientSingleton Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Checked again under the lock, so two threads that both passed the outer
                        // check don't each create an instance.
                        if (instance == null)
                        {
                            instance = new NoahClientSingleton();
                        }
                    }
                }
                return instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InstallCloudShimDLLs(bool cloudShimDirExistsCouldNotBeDeleted)
        {
        }

        /// <param name="nc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClientRoot GetClientRoot(NoahClient nc)
        {
            // The first client creates the root; later ones share it.
            lock (locker)
            {
                // Once m_Root is set, the nc of later callers is ignored.
                if (m_Root == null)
                {
                    m_Root = new ClientRoot(nc);
                }
            }
            return m_Root;
        }
    }
}
