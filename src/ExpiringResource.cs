using System;

/// <summary>
/// Maintains abstract library state.
/// </summary>
abstract class ExpiringResource : IDisposable
{
    /// <summary>
    /// The counter starts at 0 here; Touch raises a restored zero to 1, and Delete resets it to 1.
    /// </summary>
    public ExpiringResource(String info, Boolean relaxed)
    {
        this.name = info;
        this.sliding = relaxed;

        this.createdUtc = DateTime.UtcNow;
        this.lastAccessUtc = this.createdUtc;
        this.accessCount = 0;
    }

    String name;
    int accessCount;
    DateTime createdUtc;
    DateTime lastAccessUtc;
    Boolean expired;
    Boolean sliding;

    protected abstract void DeleteResource(string savePoint);

    /// <summary>
    /// Provides information needed to identify the state associated with this object.
    /// </summary>
    public String GetName()
    {
        ExpiringResource __this = this;
        {
            String __result = __this.name;
            return __result;
        }
    }

    /// <summary>
    /// Gets the relaxed mode indication.
    /// </summary>
    public bool IsSliding()
    {
        ExpiringResource __this = this;
        {
            bool __result = __this.sliding;
            return __result;
        }
    }

    /// <summary>
    /// Gets a number of activations associated with this state.
    /// </summary>
    public int GetAccessCount()
    {
        ExpiringResource __this = this;
        {
            int __result = __this.accessCount;
            return __result;
        }
    }

    /// <summary>
    /// Gets the date when this state was first initialized.
    /// </summary>
    public DateTime GetCreatedUtc()
    {
        ExpiringResource __this = this;
        {
            DateTime __result = __this.createdUtc;
            return __result;
        }
    }

    /// <summary>
    /// Gets the date when last activation has occured.
    /// </summary>
    public DateTime GetLastAccessUtc()
    {
        ExpiringResource __this = this;
        {
            DateTime __result = __this.lastAccessUtc;
            return __result;
        }
    }

    /// <summary>
    /// Gets the number of days since the initialization of this state.
    /// </summary>
    public int GetAgeDays() { return (DateTime.UtcNow.Subtract(this.createdUtc).Days + 1); }

    /// <summary>
    /// Gets the expiration indication.
    /// </summary>
    public bool IsExpired()
    {
        ExpiringResource __this = this;
        {
            bool __result = __this.expired;
            return __result;
        }
    }

    /// <summary>
    /// Resets saved state.
    /// </summary>
    public void Delete(Boolean savepointAwareness)
    {
        // When savepointAwareness is true, a failure to delete the stored data is swallowed and
        // the in-memory state is still reset; otherwise the failure propagates before anything is
        // reset.
        try
        {
            this.DeleteResource(name);
        }
        catch
        {
            if (!savepointAwareness)
                throw;
        }

        accessCount = 1;
        createdUtc = DateTime.UtcNow;
        lastAccessUtc = createdUtc;

        expired = false;
    }

    /// <summary>
    /// Updates saved state with data stored at the savepoint
    /// and increments the number of activations by value of 1 where applicable.
    /// </summary>
    protected bool Touch(DateTime firstOccuranceTime, DateTime lastOccuranceTime, int counter)
    {
        // The stored values are restored first so that the rollback and interval checks below
        // measure against the saved last access, not the in-memory one.
        this.createdUtc = firstOccuranceTime;
        this.lastAccessUtc = lastOccuranceTime;
        this.accessCount = counter;

        DateTime noew = DateTime.UtcNow;
        TimeSpan timeSinceLastCheck = noew.Subtract(this.lastAccessUtc);
        double hoursSinceLastCheck = timeSinceLastCheck.TotalHours;
        // A last access more than 6 hours in the future marks the state expired and leaves the
        // counter unchanged. The tolerance absorbs small clock differences.
        if (hoursSinceLastCheck < -6.0)
        {
            // The system clock was set back.
            this.expired = true;
        }
        else if (this.sliding == false || // always counted outside relaxed mode
            hoursSinceLastCheck > 24.0    // more than a day has passed since last check
            )
        {
            ++accessCount;
        }

        // A restored count of 0 that was not incremented is still reported as 1.
        if (this.accessCount == 0)
        {
            this.accessCount = 1;
        }

        // The result is true when the count differs from the stored one, telling the caller the
        // saved state needs writing back.
        return counter != accessCount;
    }

    protected virtual void OnDispose(bool disposing)
    {
        // This method is intentionally left blank.
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
        OnDispose(true);
        GC.SuppressFinalize(this);
    }
}
