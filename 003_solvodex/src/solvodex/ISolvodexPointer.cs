/*
 * Defines what a pointer implementation must provide: enable and disable notices; enter, hover and
 * exit with the hit object, point and ray; click down and up; and its reach, transform and radii.
 * Also declares an event-system handler for hover events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace solvodex
{
	//输入模式接口
	public interface ISolvodexPointer
	{
		//当前输入源的激活/禁用
		void OnInputModuleEnabled();
		void OnInputModuleDisabled();
		//被物体检测到时/物体可交互时
		void OnPointerEnter(GameObject targetObject, Vector3 intersectionPosition, Ray intersectionRay, bool isInteractive);
		void OnPointerHover(GameObject targetObject, Vector3 intersectionPosition, Ray intersectionRay, bool isInteractive);
		void OnPointerExit(GameObject targetObject);
		void OnPointerClickDown();
		void OnPointerClickUp();
		float GetMaxPointerDistance();
		Transform GetPointerTransform();
		void GetPointerRadius(out float innerRadius, out float outerRadius);
	}

	//光线交互
	public interface ISolvodexPointerHoverHandler : IEventSystemHandler
	{
		void OnSolvodexPointerHover(PointerEventData eventData);
	}

}
