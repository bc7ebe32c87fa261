/*
 * Holds at most one pending customer order request, stored as pending.json in the given directory
 * so that it survives restarts. A single SemaphoreSlim makes read, save and acknowledge take turns
 * within one instance. SaveAsync writes to a temporary file and then moves it into place. It
 * refuses to replace a different request that is still pending. AcknowledgeAsync deletes the file
 * only when the receipt matches the stored SubmissionId.
 */
using POS.Shared.Dtos;
using System.Text.Json;
namespace POS.Shared.Services;

// Keeps a customer's typed request durably until the tenant returns the same
// receipt.
public sealed record PendingCustomerOrderRequest(Guid ChannelId,string Authority,CustomOrderPublicRequest Request);
public sealed class CustomerOrderRequestStore(string directory)
{
    string FileName=>Path.Combine(directory,"pending.json");
    /// <summary>
    /// The gate belongs to the instance, so two instances on the same directory do not block each
    /// other.
    /// </summary>
    readonly SemaphoreSlim gate=new(1,1);
    public async Task<PendingCustomerOrderRequest?> ReadAsync()
    {
        await gate.WaitAsync();
        try{
            if(!File.Exists(FileName))return null;
            var pending=JsonSerializer.Deserialize<PendingCustomerOrderRequest>(await File.ReadAllTextAsync(FileName));
            // A file holding JSON null deserializes to null and is reported as an incomplete
            // recovery.
            if(pending==null)throw new IOException("Customer request recovery is incomplete. Keep app data for support.");
            Validate(pending);return pending;
        }
        finally{gate.Release();}
    }
    /// <summary>
    /// A stored request needs a non-empty ChannelId, a non-empty SubmissionId and an absolute http
    /// or https Authority. A relative value such as "/orders" fails.
    /// </summary>
    static void Validate(PendingCustomerOrderRequest pending){
        if(pending.ChannelId==Guid.Empty
            ||pending.Request.SubmissionId==Guid.Empty
            ||!Uri.TryCreate(pending.Authority,UriKind.Absolute,out var address)
            ||address.Scheme is not("https"or"http"))
            throw new InvalidOperationException("Invalid saved customer request. Keep app data for support.");
    }
    public async Task SaveAsync(PendingCustomerOrderRequest pending)
    {
        // Validation runs before the gate is taken, so bad input never touches the disk.
        Validate(pending);await gate.WaitAsync();
        try{
            var json=JsonSerializer.Serialize(pending);
            Directory.CreateDirectory(directory);
            // The new request is compared as serialized text. Saving the identical request again
            // is allowed and rewrites the file, while any difference throws.
            if(File.Exists(FileName)&&await File.ReadAllTextAsync(FileName)!=json)
                throw new InvalidOperationException("Recover the original customer request before submitting another.");
            var temporary=FileName+"."+Guid.NewGuid().ToString("N")+".tmp";
            // The temporary file has a unique name and is opened with CreateNew. WriteThrough asks
            // the OS to write past its cache.
            await using(var file=new FileStream(temporary,FileMode.CreateNew,FileAccess.Write,FileShare.None,4096,FileOptions.WriteThrough))
            {
                await JsonSerializer.SerializeAsync(file,pending);
                // Flush(true) pushes the OS buffers to disk before the move, so the renamed file
                // is complete.
                await file.FlushAsync();file.Flush(true);
            }
            // The overwriting move swaps in the whole file, so a reader sees either the old file
            // or the new one, never a partial write.
            File.Move(temporary,FileName,true);
        }
        finally{gate.Release();}
    }
    public async Task AcknowledgeAsync(Guid receipt)
    {
        await gate.WaitAsync();
        try{
            if(!File.Exists(FileName))throw new InvalidOperationException("The pending customer request is missing.");
            var pending=JsonSerializer.Deserialize<PendingCustomerOrderRequest>(await File.ReadAllTextAsync(FileName));
            // A null body or a different SubmissionId throws and leaves the file in place for
            // recovery.
            if(pending?.Request.SubmissionId!=receipt)throw new InvalidOperationException("Customer receipt does not match. Retain the original request.");
            File.Delete(FileName);
        }
        finally{gate.Release();}
    }
}
