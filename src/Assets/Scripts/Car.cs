/*
 * Runs the player's four cars: one delivery car and the shop cars, each with per-level data, an
 * animation picked from its state and heading, and trips driven by SingleMover paths. CarPark.init
 * gives each car a park container and then calls Car.init, which registers the car in carIDs,
 * creates its visual and, for non-delivery cars, a TownShop that shares the car's ID and visual.
 * goThere sends the delivery car out. goTrade moves a shop car one crossroad per call, or calls
 * goBack once its shop's nextTime has passed. reset parks the car again. Each mover either starts
 * at once or waits in MovementHandler.onHold under the key returned by an item-stack animation.
 * CarPark.serialize and load store and restore each car's level and job.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CarLevel {
    public int maxCargo;
    public string carFace;
    public int carIcon;
    public ItemStack[] priceToNext;
};

[Serializable]
public class Car : EntityBase
{
    public int levelNeeded;
    public Vector2 parkPos;
    public Vector2 selfPos;
    /// <summary>
    /// Scene container the car's visual is added to while parked; it must be set before init, which
    /// adds the visual to it.
    /// </summary>
    public Scaleform.Value parkContainer;
    /// <summary>
    /// Index into levels; every level-dependent property reads levels[level], so it must stay
    /// inside the array.
    /// </summary>
    public int level;
    public CarLevel[] levels;

    [System.NonSerialized]
    public bool parked = true;
    [System.NonSerialized]
    public bool delivery;
    [System.NonSerialized]
    public CarState state;
    [System.NonSerialized]
    public direction dir = direction.downLeft;
    [System.NonSerialized]
    public bool onTheRun;
    [System.NonSerialized]
    public bool forward;
    /// <summary>
    /// Current road point as a pair: x is an index into Landmark.blockRoots and y selects a
    /// crossroad of that block for Trailer.getCrossroad.
    /// </summary>
    public Vector2 lastPoint;
    /// <summary>
    /// Direction of the last move; goTrade uses it to avoid picking a point that leads straight
    /// back.
    /// </summary>
    public OrArrow lastShift;
    /// <summary>
    /// Shop data tied to a non-delivery car; it stays null for the delivery car.
    /// </summary>
    public TownShop asShop;
    [System.NonSerialized]
    private SingleMover nextTrip;
    /// <summary>
    /// Trade the delivery car is carrying; goBack hands it to the shop at lastPoint and then clears
    /// it.
    /// </summary>
    private TraderLot lastTrade;

    /// <summary>
    /// Fragments that switchAnim joins into animation names.
    /// </summary>
    private static string up = "Up";
    private static string down = "Down";
    private static string stay = "wait";
    private static string left = "Left";
    private static string prefix = "m";
    private static string ready = "takeMe";
    private static string safe = "Save";
    private static string empty = "Empty";
    private static string pro = "Pro";

    /// <summary>
    /// Builds an animation name from state and dir, sets the visual's footprint and plays it. Names
    /// only use the "Left" fragment, and right-facing headings set revert instead. For example, a
    /// moving shop car (state box) heading downLeft plays "mDownLeft", an empty one heading upRight
    /// plays "mEmptyUpLeft" with revert true, and a waiting shop car heading upLeft plays
    /// "waitUpPro".
    /// </summary>
    public void switchAnim()
    {
        if (Visuals == null || Visuals.IsNull())
            return;
        // A level whose cargo is zero plays the repair animation and skips all heading logic.
        if (maxCargo == 0) {
            Visuals.Invoke("playAnim", new object[] { "repair", false });
            return;
        }
        View vw = new View();
        if (state == CarState.idle)
            vw.name = stay + down;
        else if (state == CarState.wait)
        {
            vw.name = stay;
            if (dir == direction.downRight || dir == direction.downLeft)
                vw.name += down;
            else vw.name += up;
            if (!delivery)
                vw.name += pro;
        }
        else if (state == CarState.collect)
            vw.name = ready;
        else
        {
            // Every state not handled above is a driving state, so its animation loops
            // permanently.
            vw.loop = loopType.PERMANENT;
            vw.name = prefix;
            if (state == CarState.empty)
                vw.name += empty;
            if (dir == direction.downRight || dir == direction.downLeft)
                vw.name = vw.name + down + left;
            else vw.name = vw.name + up + left;
            if (state == CarState.safe)
                vw.name += safe;
        }
        // revert is true only for downRight and upRight.
        revert = dir == direction.downRight || dir == direction.upRight;
        // downRight and upLeft get a 160 by 80 footprint; the two other headings swap the values
        // to 80 by 160.
        if (dir == direction.downRight || dir == direction.upLeft)
        {
            Visuals.SetMember("length", 160);
            Visuals.SetMember("width", 80);
        }
        else
        {
            Visuals.SetMember("length", 80);
            Visuals.SetMember("width", 160);
        }
        playAnimation(vw);
    }

    /// <summary>
    /// Cargo capacity of the current level; zero marks a car that needs repair in switchAnim and
    /// OnClick.
    /// </summary>
    public int maxCargo {
        get {return levels[level].maxCargo;}
    }

    public string faceName {
        get {return levels[level].carFace;}
    }

    public int faceIcon {
        get { return levels[level].carIcon; }
    }

    /// <summary>
    /// Needs parkContainer and CarPark.instance to be set first. Dictionary.Add throws if the
    /// assigned ID is already in carIDs.
    /// </summary>
    public void init()
    {
        ID = PlayerEntities.assignID;
        CarPark.carIDs.Add(ID, this);
        Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", new object[] { faceName, ID });
        parkContainer.Invoke("addIsoChild", new object[] { Visuals });
        Visuals.Invoke("moveTo", new object[] { (int)selfPos.x, (int)selfPos.y, 0 });
        Visuals.GetMember("displaySprite").GetMember("contactPoint").SetMember("y", -120);
        // The visual is placed at selfPos inside the container, while pos holds the full map
        // position, container offset included.
        pos = selfPos + parkPos;
        parked = true;
        switchAnim();

        // The delivery car is recognised by matching names with CarPark.instance.delivery.
        delivery = (name == CarPark.instance.delivery.name);
        if (delivery)
            asShop = null;
        else {
            // Shop cars load the TownShop prefab named "sh_" plus the car's name, and give it this
            // car's ID and visual so that shop and car act as one entity.
            asShop = (TownShop)Entities.GetEntityPrefab("sh_" + name);
            asShop.ID = ID;
            asShop.Visuals = Visuals;
            asShop.iconID = faceIcon + GUID.carKey;
        }
    }

    /// <summary>
    /// Sends the car along Trailer.carTrail to point for currentJob.
    /// </summary>
    public void goThere(Vector2 point, TraderLot currentJob)
    {
        lastTrade = currentJob;
        lastPoint = point;
        onTheRun = true;
        forward = true;
        dir = direction.downLeft;
        state = CarState.box;
        SingleMover m = new SingleMover(this, Trailer.carTrail(point, delivery));

        TownShop query = PlayerEntities.getByActualSlot( lastPoint );
        CameraMovie.centerOn(Visuals);

        // Without a shop at the slot or items to carry, the mover starts right away. Otherwise the
        // required items first animate onto the car, and the mover waits in onHold under the key
        // that AddSmoothStack returns.
        if (query == null || currentJob.requiredItems.Count == 0)
            MovementHandler.movers.Add(m);
        else{
            int home = PlayerItems.instance.AddSmoothStack(currentJob.requiredItems, PlayerEntities.premade[1], Visuals);
            MovementHandler.onHold[home] = m;
        }
    }

    /// <summary>
    /// Called for each leg of a shop car's run. With init true the car starts at point (0, 0), and
    /// currentJob must not be null because its items are animated onto the car.
    /// </summary>
    public void goTrade(TraderLot currentJob = null, bool init = false)
    {
        if (delivery || asShop == null)
            return;

        // The shop's time is up: nextTime becomes -1 and the car heads home instead of taking
        // another leg.
        if (asShop.nextTime <= Clocks.time)
        {
            asShop.nextTime = -1;
            goBack();
            return;
        }

        if (init)
        {
            //  вышел из тумана
            lastPoint = new Vector2(0f, 0f);
            lastShift = OrArrow.left;

            onTheRun = true;
            forward = true;
            dir = direction.upLeft;
            state = CarState.box;
            CameraMovie.centerOn(Visuals);
        } else {
            // Shows the waiting pose for the stop between legs, then sets box so the mover uses
            // the driving state.
            state = CarState.wait;
            switchAnim();
            state = CarState.box;
        }

        List<Vector2> trail = new List<Vector2>();
        List<Vector2> possible = new List<Vector2>();
        
        // Collects up to three candidate next points, each a (block, crossroad) pair. Inside the
        // same block, y moves by 2 and then by 1 according to its value and parity, unless that
        // would reverse lastShift or break a beach-block rule. For example, from (b, 3) with
        // lastShift left, the first rule gives (b, 1) and the odd-y rule gives (b, 2).
        if ((lastShift != OrArrow.bottom || (int)lastPoint.x == Landmark.instance.beachRoot) && (int)lastPoint.y > 1)
            possible.Add( new Vector2(lastPoint.x, lastPoint.y - 2));
        else if (lastShift != OrArrow.up && (int)lastPoint.y < 2 &&
            ((int)lastPoint.x != Landmark.instance.beachRoot || (int)lastPoint.y != 1))
            possible.Add( new Vector2(lastPoint.x, lastPoint.y + 2));

        if (lastShift != OrArrow.right && (int)lastPoint.y % 2 != 0)
            possible.Add( new Vector2(lastPoint.x, lastPoint.y - 1));
        else if (lastShift != OrArrow.left && (int)lastPoint.y % 2 == 0 &&
            ((int)lastPoint.x != Landmark.instance.beachRoot || (int)lastPoint.y != 2))
            possible.Add( new Vector2(lastPoint.x, lastPoint.y + 1));
        
        int last = (int)lastPoint.x;

        // Adds neighbouring blocks while fewer than three candidates exist. A neighbour shares an
        // x or y with the current block root, lies less than 12 cells away in the allowed
        // direction, and is town-owned (index up to Landmark.townOwned) or the beach block.
        for (var i = 0; possible.Count < 3 && i < Landmark.instance.blockRoots.Length; i++) {
            if (i == last || (i > Landmark.townOwned && i != Landmark.instance.beachRoot))
                continue;

            //  on road
            if (Landmark.instance.blockRoots[i].x == Landmark.instance.blockRoots[last].x) {
                if (lastShift != OrArrow.up && Landmark.instance.blockRoots[i].y > Landmark.instance.blockRoots[last].y &&
                    Landmark.instance.blockRoots[i].y - Entities.cSize * 12 < Landmark.instance.blockRoots[last].y &&
                    (i != Landmark.instance.beachRoot || (int)lastPoint.y != 3)) {
                    possible.Add(new Vector2(i, lastPoint.y));
                } else if (lastShift != OrArrow.bottom && Landmark.instance.blockRoots[i].y < Landmark.instance.blockRoots[last].y &&
                    Landmark.instance.blockRoots[i].y + Entities.cSize * 12 > Landmark.instance.blockRoots[last].y)
                    possible.Add(new Vector2(i, lastPoint.y));
            } else if (Landmark.instance.blockRoots[i].y == Landmark.instance.blockRoots[last].y) {
                if (lastShift != OrArrow.left && Landmark.instance.blockRoots[i].x > Landmark.instance.blockRoots[last].x &&
                    Landmark.instance.blockRoots[i].x - Entities.cSize * 12 < Landmark.instance.blockRoots[last].x) {
                        possible.Add(new Vector2(i, lastPoint.y));
                } else if (lastShift != OrArrow.right && Landmark.instance.blockRoots[i].x < Landmark.instance.blockRoots[last].x &&
                    Landmark.instance.blockRoots[i].x + Entities.cSize * 12 > Landmark.instance.blockRoots[last].x)
                    if (i != Landmark.instance.beachRoot || (int)lastPoint.y != 3)
                        possible.Add(new Vector2(i, lastPoint.y));
            }
        }

        // One candidate is chosen at random, and its crossroad becomes the target.
        Vector2 nextPoint = possible[UnityEngine.Random.Range(0, possible.Count)];
        Vector2 target = Trailer.getCrossroad((int)nextPoint.x, (int)nextPoint.y, moverType.wagon);

        // lastShift follows the dominant axis of the move. For example, target (500, 300) with pos
        // (200, 250) gives 300 - 50 = 250 > 0 and a larger x, so right. Screen y grows downward,
        // so a smaller y means up.
        float diffs = Mathf.Abs(target.x - pos.x) - Mathf.Abs(target.y - pos.y);
        if (diffs > 0)
        {
            if (target.x > pos.x)
                lastShift = OrArrow.right;
            else lastShift = OrArrow.left;
        } else
        {
            if (target.y < pos.y)
                lastShift = OrArrow.up;
            else lastShift = OrArrow.bottom;
        }

        // The trail runs from the current crossroad toward the target and stops at a random 30% to
        // 100% of the distance. For a distance of 100 and a random value of 0.5, the car stops 65
        // units along.
        trail.Add(Trailer.getCrossroad((int)lastPoint.x, (int)lastPoint.y, moverType.wagon));
        float rem = Vector2.Distance(trail[0], target);
        trail.Add(Vector2.MoveTowards(trail[0], target,
            rem * (0.3f + 0.7f * UnityEngine.Random.value)));

        // The next call starts from the chosen point, even though the car stopped short of its
        // crossroad.
        lastPoint = nextPoint;
        
        // On the first leg the car snaps to the trail's start height and waits in onHold until the
        // item stack animation for currentJob is done.
        if (init){
            int query = PlayerItems.instance.AddSmoothStack(currentJob.requiredItems, PlayerEntities.premade[1], Visuals);
            pos.y = trail[0].y;
            MovementHandler.onHold[query] = new SingleMover(this, trail);
        } else {
            SingleMover m = new SingleMover(this, trail);
            // Later legs begin after a 2.5 second pause in game time.
            m.paused = true;
            m.wait = Time.time + 2.5f;

            MovementHandler.movers.Add(m);
        }
    }

    /// <summary>
    /// The animation plays once with the old heading. The heading is then turned to its opposite
    /// diagonal for the return trip, and state is left as empty.
    /// </summary>
    public void goBack()
    {
        forward = false;
        if (delivery)
            state = CarState.wait;
        else  state = CarState.empty;
        switchAnim();
        if (dir == direction.downLeft)
            dir = direction.upRight;
        else if (dir == direction.downRight)
            dir = direction.upLeft;
        else if (dir == direction.upLeft)
            dir = direction.downRight;
        else if (dir == direction.upRight)
            dir = direction.downLeft;
        
        state = CarState.empty;
        // carTrail is called with a third argument of true for the way back. Shop cars end at
        // their own park x (parkPos.x + selfPos.x) on the trail's last row, and the delivery car
        // ends at parkPos.
        List<Vector2> trip = Trailer.carTrail(lastPoint, delivery, true);
        if (!delivery)
            trip.Add(new Vector2(parkPos.x + selfPos.x, trip[trip.Count - 1].y));
        else
           trip.Add(parkPos);

        SingleMover m = new SingleMover(this, trip);

        if (delivery)
        {
            // On arrival the delivery car hands its items to the shop at lastPoint. lastTrade is
            // cleared so the same trade can't be collected twice.
            TownShop query = PlayerEntities.getByActualSlot( lastPoint );
            if (query == null || lastTrade == null || lastTrade.requiredItems.Count == 0)
                MovementHandler.movers.Add(m);
            else
            {
                int home = PlayerItems.instance.AddSmoothStack(lastTrade.requiredItems, Visuals, query.Visuals);
                query.collect(lastTrade);
                lastTrade = null;
                MovementHandler.onHold[home] = m;
            }
        } else 
            MovementHandler.movers.Add(m);
    }

    /// <summary>
    /// Parks the car idle, facing downLeft. Only shop cars are moved back into their container; the
    /// delivery car stays where it is.
    /// </summary>
    public void reset()
    {
        onTheRun = false;
        state = CarState.idle;
        dir = direction.downLeft;
        switchAnim();
        SoundControl.PlaySound("car", true);
        if (!delivery){
            parkContainer.Invoke("addIsoChild", new object[] { Visuals });
            Visuals.Invoke("moveTo", new object[] { (int)selfPos.x, (int)selfPos.y, 0 });
            pos = selfPos + parkPos;
        }
    }

    /// <summary>
    /// Tutorial mode ignores clicks. Below levelNeeded the player only gets an alert.
    /// </summary>
    public override void OnClick()
    {
		if (Traning.isActive)
			return;
        CameraMovie.centerOn(Visuals);
        if (Player.instance.level < levelNeeded) {
            GUID.toAlert(levelNeeded);
            return;
        }

        // A delivery car on a run takes no clicks.
        if (onTheRun && delivery)
            return;

        // The delivery car and any car with zero cargo open the repair menu. A shop car opens its
        // shop menu only when it is parked and has no pending shop time.
        if (delivery || maxCargo == 0) {
            GUID.toRepairMenu(this);
            GUID.repairMenu.Invoke("open");
        } else {
            if (asShop.nextTime > Clocks.time || onTheRun)
                return;
            GUID.toShopMenu(asShop);
        }
    }

    /// <summary>
    /// The level is stored as a string. A "job" entry is added only for a shop car above level 0
    /// whose shop nextTime has passed.
    /// </summary>
    public JSONObject serialize() {
        JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
        
        res.AddField("lev", level.ToString());
        if (!delivery && level > 0 && asShop.nextTime <= Clocks.time)
            res.AddField("job", asShop.serialize()); 

        return res;
    }

    /// <summary>
    /// Does nothing unless "lev" is present. The level never drops below its current value, and
    /// int.Parse throws on a non-numeric entry.
    /// </summary>
    public void load(JSONObject obj) {
        if (obj.HasField("lev")) {
            level = Mathf.Max(level, int.Parse(obj.GetField("lev").str));
            Visuals.SetMember("className", faceName);
            switchAnim();
            if (!delivery && asShop != null)
                asShop.iconID = faceIcon + GUID.carKey;
            if (!delivery) {  
                // Shop cars join tradeEntities and rebuild their shop from "job", or from an empty
                // object. A nextTime of 0 or below is raised to 1.
                PlayerEntities.instance.tradeEntities.Add(asShop);
                asShop.init(ID, obj.GetField("job", new JSONObject(string.Empty)));
                if (asShop.nextTime <= 0)
                    asShop.nextTime = 1;
            }
        }
    }
}

/// <summary>
/// Owns the four cars and writes the save keys del, fru, dog and ice for them.
/// </summary>
public class CarPark : MonoBehaviour {
    public static Dictionary<int, Car> carIDs = new Dictionary<int, Car>();
    public static float parkingBorder;
    public static CarPark instance;
    public Car delivery;
    public Car fruit;
    public Car hotdog;
    public Car icecream;

    void Awake()
    {
        instance = this;
    }

    public void init()
    {
        // The delivery car gets its own container, 8 cells wide and 1 cell long, at parkPos.
        // parkingBorder lies 8 cells below that position.
        delivery.parkContainer = PlayerEntities.mapRoot.Invoke("CreateContainer", new object[] { false });
        delivery.parkContainer.Invoke("moveTo", new object[] { (int)delivery.parkPos.x, (int)delivery.parkPos.y, 0 });
        delivery.parkContainer.SetMember("width", (int)Entities.cSize * 8);
        delivery.parkContainer.SetMember("length", (int)Entities.cSize * 1);
        parkingBorder = delivery.parkPos.y + Entities.cSize * 8;

        // The three shop cars share one container taken from wildBlocks under key -1.
        fruit.parkContainer = PlayerEntities.wildBlocks[-1];
        hotdog.parkContainer = PlayerEntities.wildBlocks[-1];
        icecream.parkContainer = PlayerEntities.wildBlocks[-1];
        
        // Each container is assigned before init, because Car.init adds the car's visual to it.
        delivery.init();
        fruit.init();
        hotdog.init();
        icecream.init();

    }

    /// <summary>
    /// Only cars above level 0 are written. Cars left out keep their default level on load.
    /// </summary>
    public static JSONObject serialize() {
        JSONObject res = new JSONObject(JSONObject.Type.OBJECT);

        if (instance.delivery.level > 0)
            res.AddField("del", instance.delivery.serialize());

        if (instance.fruit.level > 0)
            res.AddField("fru", instance.fruit.serialize());

        if (instance.hotdog.level > 0)
            res.AddField("dog", instance.hotdog.serialize());

        if (instance.icecream.level > 0)
            res.AddField("ice", instance.icecream.serialize());

        return res;
    }

    public static void load(JSONObject save) {
        if (save.HasField("del"))
            instance.delivery.load(save.GetField("del"));

        if (save.HasField("fru"))
            instance.fruit.load(save.GetField("fru"));

        if (save.HasField("dog"))
            instance.hotdog.load(save.GetField("dog"));

        if (save.HasField("ice"))
            instance.icecream.load(save.GetField("ice"));
    }
}
