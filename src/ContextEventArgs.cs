using System;

public sealed class ContextEventArgs : EventArgs
{
    private readonly ILicenseSummary context;

    public ContextEventArgs(ILicenseSummary context)
    {
        this.context = context;
    }

    public ILicenseSummary GetContext()
    {
        return this.context;
    }
}
