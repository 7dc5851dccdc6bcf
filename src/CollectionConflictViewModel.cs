/*
 * Drives a dialog that walks the user through conflicting collection pairs, one pair at a time.
 * The constructor unpacks sync data into a server list and a local list that are paired by
 * position, then shows the first pair. Each select command adds the chosen side's row to
 * SelectedCollections, advances CurrentIndex and refreshes the display. Once the index passes the
 * local list's count, RefreshDisplay calls ResolveAsync. ResolveAsync saves the selections with
 * the merged sequence, records the account's collection version, and then notifies listeners
 * registered through AddCompletion. Display text is exposed as change-notifying properties for
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class CollectionConflictViewModel : ObservableObject {
    /// <summary>
    /// Expects a CollectionSyncData. Any other object leaves data null, and the next line throws.
    /// The server side comes from DeletedRows and the local side from CollectionRows, so the pair
    /// at index i is LocalCollections[i] against ServerCollections[i].
    /// </summary>
    public CollectionConflictViewModel(object obj){
        var data = obj as CollectionSyncData;
        AccountId = data.Offset;

        ServerCollections = data.DeletedRows;
        LocalCollections = data.CollectionRows;
        MergedSequence = data.SequenceModels;
        SelectLocalCommand = new RelayCommand2(SelectLocalItem);
        SelectServerCommand = new RelayCommand2(SelectServerItem);
        RefreshDisplay();
    }

    public delegate void CompletionCallback();

    /// <summary>
    /// Invoked at the end of ResolveAsync; it changes only through AddCompletion and
    /// RemoveCompletion.
    /// </summary>
    CompletionCallback didSelectDetail;

    /// <summary>
    /// Lock-free add. The loop builds a combined list from the snapshot and stores it only if the
    /// field still holds that snapshot. If another thread swapped the field in between,
    /// CompareExchange returns the newer list, the references differ, and the loop retries from
    /// that list, so neither thread's change is lost.
    /// </summary>
    public void AddCompletion (CompletionCallback listener){
        CompletionCallback invocationList = didSelectDetail;
        CompletionCallback previousList;

        do{
            previousList = invocationList;
            CompletionCallback newInvocationList = (CompletionCallback)Delegate.Combine(previousList, listener);
            invocationList = Interlocked.CompareExchange<CompletionCallback>(ref didSelectDetail, newInvocationList, previousList);
        }
        while((object)invocationList != (object)previousList);
    }

    /// <summary>
    /// Uses the same compare-and-swap retry as AddCompletion, built with Delegate.Remove. Removing
    /// a listener that was never added leaves the list as it was.
    /// </summary>
    public void RemoveCompletion(CompletionCallback listener){
        CompletionCallback invocationList = didSelectDetail;
        CompletionCallback previousList;

        do
        {
            previousList = invocationList;
            CompletionCallback newInvocationList = (CompletionCallback)Delegate.Remove(previousList, listener);
            invocationList = Interlocked.CompareExchange<CompletionCallback>(ref didSelectDetail, newInvocationList, previousList);
        }
        while((object)invocationList != (object)previousList);
    }

    #region Property

    public List<CollectionDBTable> LocalCollections;

    public List<CollectionDBTable> ServerCollections;

    public int AccountId;

    /// <summary>
    /// Index into both paired lists. During selection it equals SelectedCollections.Count, because
    /// each selection adds one row and increments it once.
    /// </summary>
    public int CurrentIndex = 0;

    /// <summary>
    /// Handed to the store in ResolveAsync as it stands; nothing in this class edits its contents.
    /// </summary>
    public List<CollectionSequenceModel> MergedSequence = new List<CollectionSequenceModel>();

    public List<CollectionDBTable> SelectedCollections = new List<CollectionDBTable>();

    private readonly ICollectionStore repo = ServiceLocator2.GetClipboardService();

    private readonly IUserProfileService repo2 = ServiceLocator2.GetLogger();

    public string Title{
        get => "店铺冲突信息".Localize();
    }

    public string DescriptionTitle
    {
        get => "收藏夹在多个设备上built 冲突\n我们设置了以下收藏夹".Localize();
    }

    public string SelecTitle
    {
        get => "Please select the resulting favorites".Localize();
    }

    public string ThisDeviceLabel
    {
        get => "这个设备".Localize();
    }

    public string ServerLabel
    {
        get => "服务器".Localize();
    }

    public string WarningLabel
    {
        // Localize binds to the second literal only, so the English prefix is shown untranslated.
        get => "File is as follows" + "被选中的文件随即选择，可重启".Localize();
    }

    public string EditDateLabel
    {
        get => "最近编辑日期".Localize();
    }

    /// <summary>
    /// Each setter stores the value and then raises PropertyChanged with the property's name as a
    /// string, so bound views refresh; renaming a property means updating that string.
    /// </summary>
    public string ConflictCount
    {
        get => _conflictCount;
        set
        {
            _conflictCount = value;
            RaisePropertyChanged("ConflictCount");
        }
    }

    public string LocalCollectionName
    {
        get => _localCollectionName;
        set
        {
            _localCollectionName = value;
            RaisePropertyChanged("LocalCollectionName");
        }
    }

    public string LocalBookCount
    {
        get => _localBookCount;
        set
        {
            _localBookCount = value;
            RaisePropertyChanged("LocalBookCount");
        }
    }

    public string LocalEditDate
    {
        get => _localEditDate;
        set
        {
            _localEditDate = value;
            RaisePropertyChanged("LocalEditDate");
        }
    }

    public string ServerCollectionName
    {
        get => _serverCollectionName;
        set
        {
            _serverCollectionName = value;
            RaisePropertyChanged("ServerCollectionName");
        }
    }

    public string ServerBookCount
    {
        get => _serverBookCount;
        set
        {
            _serverBookCount = value;
            RaisePropertyChanged("ServerBookCount");
        }
    }

    public string ServerEditDate
    {
        get => _serverEditDate;
        set
        {
            _serverEditDate = value;
            RaisePropertyChanged("ServerEditDate");
        }
    }

    private string _conflictCount;

    private string _localCollectionName;

    private string _localBookCount;

    private string _localEditDate;

    private string _serverCollectionName;

    private string _serverBookCount;

    private string _serverEditDate;

    /// <summary>
    /// Set in the constructor. The setter raises no change notification, so a later replacement
    /// would not reach views that are already bound.
    /// </summary>
    public ICommand SelectLocalCommand
    {
        get => _selectLocalCommand;
        set
        {
            _selectLocalCommand = value;
        }
    }

    public ICommand SelectServerCommand
    {
        get => _selectServerCommand;
        set
        {
            _selectServerCommand = value;
        }
    }

    private ICommand _selectLocalCommand;

    private ICommand _selectServerCommand;

    #endregion

    #region Function

    /// <summary>
    /// 选择本地收藏夹
    /// </summary>
    /// <param name="obj"></param>
    public void SelectLocalItem(object obj){

        // 保存选择状态
        SelectedCollections.Add(LocalCollections[CurrentIndex]);

        // 更新当前idx
        CurrentIndex ++;

        //刷新
        RefreshDisplay();
    }

    /// <summary>
    /// 需要服务器数据
    /// </summary>
    /// <param name="obj"></param>
    public void SelectServerItem(object obj){

        // 保存选择状态
        SelectedCollections.Add(ServerCollections[CurrentIndex]);

        // 更新当前idx
        CurrentIndex ++;

        //刷新
        RefreshDisplay();
    }

    /// <summary>
    /// Does nothing unless both lists exist and are non-empty, so empty or null data never reaches
    /// ResolveAsync. With three conflicts, the first call shows "( 1 / 3 )". After the third
    /// selection CurrentIndex is 3, which is not below 3, so resolution starts.
    /// </summary>
    public void RefreshDisplay(){
        if (LocalCollections != null && ServerCollections != null && LocalCollections.Count > 0 && ServerCollections.Count > 0){
            if(CurrentIndex < LocalCollections.Count){
                ConflictCount = string.Format("选择数据库 ( {0} / {1} )",CurrentIndex + 1,LocalCollections.Count);
                // 当前的
                var localNow = LocalCollections[CurrentIndex];

                // 设置收藏夹名称
                LocalCollectionName = localNow.collection_name ?? string.Empty;

                // 根据是否为空来设置关注数量
                var localCount = localNow.books.IsEmpty() ? 0 : localNow.books.Split(',').ToList().Count;
                LocalBookCount = string.Format("关注的节水模具( {0} )",localCount);

                // 设置编辑日期
                LocalEditDate = localNow.edit_date ?? string.Empty;

                var serverNow = ServerCollections[CurrentIndex];
                ServerCollectionName = serverNow.collection_name ?? string.Empty;
                // Counted the same way as the local side: books "12,40,7" gives 3, and a value
                // that IsEmpty treats as empty gives 0 without splitting.
                var serverCount = serverNow.books.IsEmpty() ? 0 : serverNow.books.Split(',').ToList().Count;
                ServerBookCount = string.Format("关注的节水模具( {0} )", serverCount);
                ServerEditDate = serverNow.edit_date ?? string.Empty;
            }else{
                ResolveAsync();
            }
        }
    }

    /// <summary>
    /// The order matters. The version is written only after the save's task has completed, so a
    /// failing save skips the version update and the listeners.
    /// </summary>
    public async void ResolveAsync(){
        
        Console.WriteLine("冲突解决 合并数据");

        // All data loaded (确认选择)
        await repo.Save(SelectedCollections,MergedSequence, false);

        await repo2.SetCollectionVersion(AccountId);

        // The cast selects the CollectionSyncData overload of Save for the null argument.
        repo.Save((CollectionSyncData)null);

        // Listeners run only after the save and the version update have both completed.
        didSelectDetail.Invoke();
    }

    #endregion
}
