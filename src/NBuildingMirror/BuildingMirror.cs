/*
 * Mirrors one grid building's block layout onto this object and draws a rectangular locator over a
 * minimap. Place and remove events from the watched building's own EventSystem are replayed on
 * this object's BlockCreator at the same grid cell. If no building is assigned, the first global
 * PLAYER_BUILDING_SET event supplies one. Each frame, Update maps the camera handler's normalized
 * position into the minimap widget's bounds and redraws four line segments as a rectangle. Global
 * ZOOM events hide the parent object at level 2 and show it at any other level.
 */
using UnityEngine;
using NListeningComponent;
using NUtilities;
using NGridBuilding;
using NEventSystem;
using NBlockCreator;
using NCameraDragHandler;
using NDiscreteUICameraZoomer;

namespace NBuildingMirror
{
	public class BuildingMirror : ListeningComponent
	{
		[SerializeField]
		private GridBuilding mirroredBuilding = null;
		/// <summary>
		/// There is only a setter. The old building is unsubscribed before the field changes;
		/// otherwise its handlers would stay registered and keep mirroring the previous building.
		/// </summary>
		public GridBuilding MirroredBuilding {
			set
			{
				StopListeningToBuilding();
				mirroredBuilding = value;
				ListenToBuilding();
			}
		}
		
		/// <summary>
		/// Update indexes entries 0 to 3 without a length check, so at least four line renderers
		/// are needed. Each one draws one side of the rectangle.
		/// </summary>
		[SerializeField]			
		private LineRenderer[] locator = null;
		
		[SerializeField]
		private Transform locatorTransform = null;
		[SerializeField]
		private float locatorXOffset = 0.0f;
		[SerializeField]
		private float locatorYOffset = 0.0f;
		[SerializeField]
		private float cameraToLocatorXOffset = 0.0f;
		[SerializeField]
		private float cameraToLocatorYOffset = 0.0f;
		[SerializeField]
		private float cameraToLocatorScale = 1.0f;
		
		[SerializeField]
		private float cameraToLocatorZScale = 1.0f;
		[SerializeField]
		private float locatorBaseWidth = 0;
		[SerializeField]
		private float locatorBaseHeight = 0;
		[SerializeField]
		private float locatorZ = 0.0f;
					
		[SerializeField]
		private UIWidget minimapBounds = null;
		[SerializeField]
		private CameraDragHandler cameraHandler = null;
		[SerializeField]
		private float xScale = 1f;
					
		/// <summary>
		/// The message is cast to PlaceBlockMessage, so this handler must only be registered for
		/// PLACE_BLOCK. The block type enum is passed on as its int value.
		/// </summary>
		private void OnPlaceBlock(object sender, EventMessage message)
		{
			PlaceBlockMessage placeBlockMessage = (PlaceBlockMessage)message;			
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			
			// If this object has no BlockCreator, the event is dropped without effect.
			if(blockCreator)
			{
				blockCreator.CreateBlock(placeBlockMessage.X, placeBlockMessage.Y, (int)placeBlockMessage.Block.BlockType, false);
			}
		}
			
		private void OnRemoveBlock(object sender, EventMessage message)
		{
			RemoveBlockMessage removeBlockMessage = (RemoveBlockMessage)message;			
			BlockCreator blockCreator = GetComponent<BlockCreator>();
			
			if(blockCreator)
			{
				blockCreator.DestroyBlock(removeBlockMessage.X, removeBlockMessage.Y);
			}
		}
		
		private void OnZoom(object sender, EventMessage message)
		{
			ZoomMessage zoom = (ZoomMessage)message;
			
			// Deactivating the parent also deactivates this object, so Update stops running while
			// the zoom level is 2.
			if(zoom.ZoomLevel == 2)
			{
				transform.parent.gameObject.SetActive(false);
			}	
			else
			{
				transform.parent.gameObject.SetActive(true);
			}
		}
		
		private void Update()
		{
			// Only cameraHandler is null-checked; minimapBounds, locator and locatorTransform must
			// all be assigned.
			if(cameraHandler == null)
			{
				return;
			}
					
			// locator positioning
			Vector3 locatorPosition = cameraHandler.GetNormalizedPosition();
			// The normalized value is converted from the range 0..1 to the widget's span, which
			// runs from center minus half the width to center plus half the width. For example, a
			// center of 100 and a width of 200 give a target span of 0 to 200.
			locatorPosition.x = Util.ConvertNumberRange(locatorPosition.x, 0f, 1f, minimapBounds.transform.localPosition.x - minimapBounds.width / 2, minimapBounds.transform.localPosition.x + minimapBounds.width / 2);
			locatorPosition.y = Util.ConvertNumberRange(locatorPosition.y, 0f, 1f, minimapBounds.transform.localPosition.y - minimapBounds.height / 2, minimapBounds.transform.localPosition.y + minimapBounds.height / 2);
			
			// All four segments share one origin; the rectangle's shape comes from their endpoints
			// below.
			for(int i = 0; i < 4; ++i)
			{
				locator[i].gameObject.transform.localPosition = locatorPosition;
			}
			
			// locator sizing
			float width = locatorBaseWidth * locatorTransform.localPosition.z * cameraToLocatorZScale;
			float height = locatorBaseHeight * locatorTransform.localPosition.z * cameraToLocatorZScale;
			
			// The segments trace the negative-y edge, the negative-x edge, the positive-y edge and
			// the positive-x edge in turn. Each segment ends where the next one starts, which
			// closes the rectangle.
			locator[0].SetPosition(0, new Vector3(width, -height, 0.0f));
			locator[0].SetPosition(1, new Vector3(-width, -height, 0.0f));
			locator[1].SetPosition(0, new Vector3(-width, -height, 0.0f));
			locator[1].SetPosition(1, new Vector3(-width, height, 0.0f));
			locator[2].SetPosition(0, new Vector3(-width, height, 0.0f));
			locator[2].SetPosition(1, new Vector3(width, height, 0.0f));
			locator[3].SetPosition(0, new Vector3(width, height, 0.0f));
			locator[3].SetPosition(1, new Vector3(width, -height, 0.0f));
		}		
		
		/// <summary>
		/// sender is cast to GameObject and throws if it is anything else. Once a building is set,
		/// later events are ignored.
		/// </summary>
		private void OnPlayerSet(object sender, EventMessage message)
		{
			if(mirroredBuilding == null)
			{
				GameObject buildingObject = (GameObject)sender;
				GridBuilding building = buildingObject.GetComponent<GridBuilding>();
				if(building)
				{
					MirroredBuilding = building;
				}
			}
		}
		
		/// <summary>
		/// Subscribes on the building's own EventSystem component, not the global one. Nothing
		/// happens if there is no building or no EventSystem.
		/// </summary>
		private void ListenToBuilding()
		{
			if(mirroredBuilding)
			{
				EventSystem buildingEventSystem = mirroredBuilding.GetComponent<EventSystem>();
				if(buildingEventSystem)
				{
					buildingEventSystem.Listen(NEventSystem.EEventType.PLACE_BLOCK, OnPlaceBlock);
					buildingEventSystem.Listen(NEventSystem.EEventType.REMOVE_BLOCK, OnRemoveBlock);
				}
			}
		}
		
		/// <summary>
		/// This must pass the same handler methods as ListenToBuilding so the registrations match
		/// and are removed.
		/// </summary>
		private void StopListeningToBuilding()
		{
			if(mirroredBuilding)
			{
				EventSystem buildingEventSystem = mirroredBuilding.GetComponent<EventSystem>();
				if(buildingEventSystem)
				{
					buildingEventSystem.StopListening(NEventSystem.EEventType.PLACE_BLOCK, OnPlaceBlock);
					buildingEventSystem.StopListening(NEventSystem.EEventType.REMOVE_BLOCK, OnRemoveBlock);
				}
			}
		}
		
		/// <summary>
		/// ListenToBuilding here covers a building that was assigned in the inspector before
		/// listening began.
		/// </summary>
		protected override void Listen()
		{
			ListenToBuilding();
			EventSystem.GlobalListen(NEventSystem.EEventType.PLAYER_BUILDING_SET, OnPlayerSet);
			EventSystem.GlobalListen(NEventSystem.EEventType.ZOOM, OnZoom);
		}
		
		protected override void StopListening()
		{
			StopListeningToBuilding();	
			EventSystem.GlobalStopListening(NEventSystem.EEventType.PLAYER_BUILDING_SET, OnPlayerSet);
			EventSystem.GlobalStopListening(NEventSystem.EEventType.ZOOM, OnZoom);
		}
	}
}
