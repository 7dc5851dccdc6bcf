using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyCloud.Model;

internal interface ICloudSync
{
    Task<Result<CloudResult>> Sync(int id, string value);

    Task<Result> Sync(int id, int[] ids);

    Task<Result> Sync(int[] ids);

    void Sync(string value);

    string Sync();
}
