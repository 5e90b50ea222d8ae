/*
 * Runs an action and is disposable, so it must be disposed after use.
 */
using System;

namespace SimpleBackup.Users
{
    public interface IUserRunner : IDisposable
    {
        void Run(Action action);
    }
}
