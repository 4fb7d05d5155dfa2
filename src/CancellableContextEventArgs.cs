using System;

public sealed class CancellableContextEventArgs : EventArgs
{
    private readonly ILicenseSummary context;

    private bool isCancelled;

    public CancellableContextEventArgs(ILicenseSummary context)
    {
        this.context = context;
    }

    public ILicenseSummary GetContext()
    {
        return this.context;
    }

    public bool IsCancelled()
    {
        return this.isCancelled;
    }

    public void SetCancelled(bool value)
    {
        this.isCancelled = value;
    }
}
