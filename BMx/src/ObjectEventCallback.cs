/// <summary>
/// オブジェクトのイベント通知用デリゲート.
/// </summary>
/// <param name="sender">通知元</param>
/// <param name="e">通知内容</param>
internal delegate void ObjectEventCallback(object sender, NotifyEventArgs e);
