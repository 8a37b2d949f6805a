/*
 * Order record: ids, title, image URL, price, add time, status, tag, trade number, payment source.
 */
using UnityEngine;

public class OrderItemData {
	public string orderId;
	public string appId;
	public string title;
	public string imgUrl;
	public string price;
	public string addTime;
	public string status;
	public string tag;
	public string tradeNo;
	public PaySource pay;
}
