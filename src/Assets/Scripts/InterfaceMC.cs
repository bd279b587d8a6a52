/*
 * Receives callbacks from the Scaleform UI movie and routes each into game state: menus opening
 * and closing through GUID, purchases and upgrades paid from PlayerItems, dragging shop entities
 * and items onto the map, and tutorial hooks through Traning. The constructor stores itself in the
 * static instance. The movie's registration callback records theMovie, sets ready once and then
 * asks MainMC to initialise. Several handlers share the static lfc timestamp as a 0.1-second
 * debounce, so a second tap on any of them within that window is dropped. Many handlers ignore
 * their bool argument.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Scaleform;

public class InterfaceMC : Movie
{
    private CameraMovie parent;
    /// <summary>
    /// Set by the first OnRegisterSWFCallback and never cleared, so the one-time setup there does
    /// not repeat.
    /// </summary>
    public static bool ready = false;
    public static InterfaceMC instance = null;

    public InterfaceMC(CameraMovie parent, SFManager sfmgr, SFMovieCreationParams cp)
        : base(sfmgr, cp)
    {
        this.parent = parent;
        this.SFMgr = sfmgr;
        this.SetFocus(true);
        // Static handle other code uses to reach the UI; the most recently constructed movie
        // replaces any earlier one.
        instance = this;
    }

    /// <summary>
    /// Movie reference from OnRegisterSWFCallback; null until the movie registers.
    /// </summary>
    public static Value theMovie = null;

    /// <summary>
    /// With inc true, each of the three shop panels that reports isOpen is closed and the mob list
    /// opens; with inc false, the player item panel closes if open and the side shop is shown.
    /// </summary>
    public void switchSides(bool inc)
    {
        if (inc)
        {
            if (GUID.newShopBot.GetMember("isOpen").GetBool())
                GUID.newShopBot.Invoke("close");
            if (GUID.newShopTop.GetMember("isOpen").GetBool())
                GUID.newShopTop.Invoke("close");
            if (GUID.newShopSide.GetMember("isOpen").GetBool())
                GUID.newShopSide.Invoke("close");

            Mobs.openWithFilter();
        }
        else
        {
            if (PlayerItems.visuals.GetMember("isOpen").GetBool())
                PlayerItems.visuals.Invoke("close");

            GUID.toShopSide();
        }
    }

    public void openUp(int ID)
    {
        PlayerEntities.TapHandler(ID);
    }

    /// <summary>
    /// Every registration replaces theMovie, but the preloader hand-off, the resize to the current
    /// screen size and MainMC.tryInit happen on the first call alone, because ready stays true
    /// afterwards.
    /// </summary>
    public void OnRegisterSWFCallback(Value movieRef)
    {
        theMovie = movieRef;

        if (!ready)
        {
            PreloaderMC.instance.UIReady();
            ready = true;
            theMovie.Invoke("resize", Screen.width, Screen.height);

            MainMC.tryInit();
        }
    }
    public void openHotel(bool inc)
    {
        GUID.toHotel();
    }

    /// <summary>
    /// Time.time of the last accepted call, shared by doQuestRoll, goTrade, callFriend and BankBuy.
    /// It starts at 0, so a call at time 0.05 is rejected (0 + 0.1 &gt; 0.05); a call at 0.25
    /// passes and sets lfc to 0.25, which blocks all four until past 0.35.
    /// </summary>
    static float lfc;
    public void doQuestRoll(bool inc)
    {
        if (lfc + 0.1f > Time.time)
            return;
        lfc = Time.time;

        // A null result ends the roll; a non-null entity that is not a TownShop makes the direct
        // cast throw.
        TownShop tsp = (TownShop)PlayerEntities.GetByID(GUID.repID, EntityTypes.SHOP);

        if (tsp == null)
            return;

        // Rerolls the shop's stock, sets the next roll 300 units of Clocks.time ahead and clears
        // the bubble to -1, then redraws the shop menu with the new jobs.
        tsp.storeRecount();
        tsp.nextTime = Clocks.time + 300;
        tsp.bubble = -1;

        GUID.toShopMenu(tsp);
    }

    public void openOffer(bool inc)
    {
        Debug.Log("Booom!");
        // the game's offer: its type and its bank packs, from offer.txt
        string[] offer = Tables.GetTable("offer").rows[0];
        // Column 0 of row 0 must match an offerType member name, or Enum.Parse throws; column 1 is
        // split on commas, so "a,b" yields two pack names.
        GUID.toOffer(new Offer { type = (offerType)Enum.Parse(typeof(offerType), offer[0]), packNames = offer[1].Split(',') });
    }

    public void goTrade(int ID)
    {
        if (lfc + 0.1f > Time.time)
            return;
        lfc = Time.time;

        TownShop tsp = (TownShop)PlayerEntities.GetByID(GUID.repID, EntityTypes.SHOP);

        if (tsp == null)
            return;

        // ID indexes currentJobs directly, so a value outside the list throws.
        tsp.startTrade(tsp.currentJobs[ID]);
    }

    public void ShopDrag(string entName)
    {
        if (Traning.lockBuild(entName))
            return;

        // The map clip creates the entity and its clip is kept in Shop.goodGrab for the drag; a
        // null or null-valued result aborts before any drag starts.
        Shop.goodGrab = PlayerEntities.mapRoot.Invoke("CreateEntity", entName, -50);
        if (Shop.goodGrab == null || Shop.goodGrab.IsNull())
            return;
        // The footprint is read from the new clip's length and width before the drag begins, and
        // TryPlace then checks the clip's starting x and y.
        MainMC.instance.getNests(entName, Shop.goodGrab.GetMember("length").GetNumber(), Shop.goodGrab.GetMember("width").GetNumber());
        PlayerEntities.mapRoot.Invoke("startDrag", Shop.goodGrab);
        Shop.visuals.Invoke("close");

        MainMC.instance.TryPlace(Shop.goodGrab.GetMember("x").GetNumber(), Shop.goodGrab.GetMember("y").GetNumber());

        // The shop is rebuilt only when the name was actually removed from newNames, clearing its
        // new marker.
        if (Shop.newNames.Remove(entName))
            Shop.resetShop(null);
    }

    public void TaskMenuClose(bool inc)
    {
        GUID.taskMenuOn = false;
    }

    public void TimerClose(bool inc)
    {
        GUID.timerMenuOn = false;
    }

    public void StorageClose(bool inc)
    {
        GUID.storageOn = false;
    }

    /// <summary>
    /// A positive shopID starts trading that shop's first job, with the type check guarding the
    /// cast. For any shopID, the mob list reopens if storage is showing.
    /// </summary>
    public void ShopClose(int shopID)
    {
        if (shopID > 0)
        {
            EntityBase tsp = PlayerEntities.GetByID(shopID, EntityTypes.SHOP);
            if (tsp != null && tsp.WhoAmI == EntityTypes.SHOP)
            {
                TownShop tsq = (TownShop)tsp;
                tsq.startTrade(tsq.currentJobs[0]);
            }
        }

        if (GUID.storageOn)
            Mobs.openWithFilter();
    }

    public void TutorEvent(bool inc)
    {
        if (Traning.isActive)
            Traning.call(inc);
    }

    public void StopTutor(bool inc)
    {
        if (Traning.isActive)
            Traning.currentState = TranStates.END_TRANING;
    }

    public void BankOpen(bool coin)
    {
        GUID.toBank(coin);
    }

    /// <summary>
    /// The offer wall is blocked during the tutorial; when offline, alert 1 is shown instead.
    /// </summary>
    public void TapTapJoy(bool inc)
    {
        if (Traning.isActive)
            return;

        if (Onliner.isOnline)
        {
            TapjoyPlugin.ShowOffers();
        }
        else
        {
            GUID.toAlert(1);
        }
    }

    /// <summary>
    /// lastTerrMode selects town blocks (true) or farm blocks (false). In townLevels and
    /// farmLevels, x is the required player level and y the coin price for the next block. Example:
    /// with townOwned 2 and townLevels[2] = (10, 500), a level-12 player holding 600 coins pays 500
    /// and townOwned becomes 3, while one holding 400 coins is sent to the bank. A player below the
    /// level does nothing.
    /// </summary>
    public void BuyGround(bool where)
    {
        if (GUID.lastTerrMode && (int)Landmark.instance.townLevels[Landmark.townOwned].x <= Player.instance.level)
        {
            if (PlayerItems.itemCount("coin") >= (int)Landmark.instance.townLevels[Landmark.townOwned].y)
            {
                PlayerItems.RemoveItem("coin", (int)Landmark.instance.townLevels[Landmark.townOwned].y, null, "Town block");
                // The counter rises before openSlots runs and before the fireworks target is
                // indexed, so both use the new count.
                Landmark.townOwned++;
                Landmark.openSlots();
                if (Landmark.townOwned == 1)
                    Fireworks.instance.onGetTerrain(Landmark.instance.blockRoots[Landmark.townOwned]);
                else
                    Fireworks.instance.onGetTerrain(Landmark.instance.blockRoots[Landmark.townOwned + 1]);

                SoundControl.PlaySound("coin", true);
            }
            else
            {
                GUID.toBank(true);
            }
        }
        else if (!GUID.lastTerrMode && (int)Landmark.instance.farmLevels[Landmark.farmOwned].x <= Player.instance.level)
        {
            if (PlayerItems.itemCount("coin") >= (int)Landmark.instance.farmLevels[Landmark.farmOwned].y)
            {
                PlayerItems.RemoveItem("coin", (int)Landmark.instance.farmLevels[Landmark.farmOwned].y, null, "Farm block");
                Landmark.farmOwned++;
                // The block root is multiplied by Entities.cSize before being passed to the
                // effect.
                Fireworks.instance.onGetTerrain(Landmark.instance.farmBlocks[Landmark.farmOwned].root * Entities.cSize);

                SoundControl.PlaySound("coin", true);

            }
            else
            {
                GUID.toBank(true);
            }
        }
    }

    /// <summary>
    /// GUID.repID picks the upgrade target: -1 means the storage grade, a key in CarPark.carIDs
    /// means a car, and anything else is looked up as decor. Each branch checks the price with
    /// Enought and shows the NA window on a shortfall before paying.
    /// </summary>
    public void TryRepair(bool inc)
    {
        if (GUID.repID == -1)
        {
            List<ItemStack> queryItems = PlayerItems.toGrade();
            if (!PlayerItems.Enought(queryItems.ToArray()))
            {
                GUID.toNAWindow();
                return;
            }

            // After paying with premade[1] as the visual, gradeLevel rises and the item listeners
            // refresh.
            PlayerItems.pay(queryItems.ToArray(), PlayerEntities.premade[1]);

            PlayerItems.gradeLevel++;
            PlayerEntities.needResave = true;
            PlayerItems.OnItemsUpdate();

        }
        else if (CarPark.carIDs.ContainsKey(GUID.repID))
        {
            Car tCar = CarPark.carIDs[GUID.repID];

            // At the top level this returns early: with levels.Length 3, level 2 stops because 3
            // >= 3.
            if ((tCar.level + 1) >= tCar.levels.Length)
                return;

            if (!PlayerItems.Enought(tCar.levels[tCar.level].priceToNext))
            {
                GUID.toNAWindow();
                return;
            }

            // The current level's priceToNext buys the next level. The level is incremented after
            // paying, and the clip's className and animation are then updated to match.
            PlayerItems.pay(tCar.levels[tCar.level].priceToNext, tCar.Visuals);
            tCar.level++;

            tCar.Visuals.SetMember("className", tCar.faceName);

            tCar.switchAnim();
            if (!tCar.delivery)
            {
                tCar.asShop.iconID = tCar.faceIcon + GUID.carKey;
                // At level 1, a non-delivery car becomes a trading shop: it is added to
                // tradeEntities, gets its stock counted and has nextTime set to 1.
                if (tCar.level == 1)
                {
                    PlayerEntities.instance.tradeEntities.Add(tCar.asShop);
                    tCar.asShop.storeRecount();
                    tCar.asShop.nextTime = 1;
                }
            }
        }
        else
        {
            EntityBase tEnt = PlayerEntities.GetByID(GUID.repID, EntityTypes.DECOR);
            if (tEnt == null || tEnt.WhoAmI != EntityTypes.DECOR)
                return;

            if (!PlayerItems.Enought((tEnt as Decor).toBuild))
            {
                GUID.toNAWindow();
                return;
            }

            PlayerItems.pay((tEnt as Decor).toBuild, tEnt.Visuals);
            (tEnt as Decor).finish();
        }

        PlayerEntities.needResave = true;
    }

    public void PortGet(bool inc)
    {
    }

    public void OpenQuest(string qName)
    {
        StoryList.tryOpenQuest(qName);
    }

    public void CloseQuest(bool inc)
    {
        StoryList.tryCollect();
    }

    public void BoostQuest(string i)
    {
        StoryList.tryBoost(int.Parse(i));
    }

    public void NABuy(bool inc)
    {
        GUID.buyAndRetry(0);
    }

    public void Boost(int objectID)
    {
        EntityBase target = PlayerEntities.GetByID(objectID);
        if (target != null)
            target.boost();
    }

    public void ShowHint(string stateName)
    {
        if (GUID.lastSeeder == null)
            return;

        GUID.toHint(GUID.lastSeeder.GetStateByName(stateName));
    }

    /// <summary>
    /// A positive ID ends a delayed movement. Otherwise icon selects what arrived: -1 rubies, -2
    /// coins, -3 experience, with count subtracted from the matching hidden counter; -5 spawns
    /// count mobs. Any other icon plays the storage effect.
    /// </summary>
    public void DropReached(int icon, int count, int ID)
    {
        if (ID > 0)
        {
            MovementHandler.delayOver(ID);
            return;
        }

        if (icon == -1)
        {
            PlayerItems.rubyHid -= count;
            PlayerItems.OnItemsUpdate("ruby");
            return;
        }

        if (icon == -2)
        {
            PlayerItems.coinHid -= count;
            PlayerItems.OnItemsUpdate("coin");
            return;
        }

        if (icon == -3)
        {
            PlayerItems.expHid -= count;
            // The experience bar is recounted only when checkLevel returns true.
            if (Player.checkLevel())
                GUID.recountExpBar();
            return;
        }

        if (icon == -5)
        {
            Mobs.instance.prettySpawn(count);
            return;
        }

        GUID.playStorage();
    }

    /// <summary>
    /// Records the dragged class and item for OnMenuDrop and RedrawSeed. "_none_" drags, and
    /// storage drags while the shop menu is open, start no map drag. Storage items ending in
    /// "_food" start the map drag with "an_", other storage items with "mob_".
    /// </summary>
    public void DragItem(string dropClass, string itemName)
    {
        MainMC.activeClass = dropClass;
        MainMC.activeItem = itemName;

        if (dropClass == "_none_" || ((dropClass == "storage") && GUID.shopMenu.GetMember("isOpen").GetBool()))
            return;

        if (dropClass == "storage")
        {
            if (itemName.EndsWith("_food"))
                PlayerEntities.mapRoot.Invoke("startItemDrag", "an_");
            else
                PlayerEntities.mapRoot.Invoke("startItemDrag", "mob_");
        }
        else
            PlayerEntities.mapRoot.Invoke("startItemDrag", dropClass);
    }

    public void OnLockDrag(string itemName)
    {
        if (!Traning.isActive)
            GUID.toNAWindow(itemName);
    }

    /// <summary>
    /// Only a factory receives the job, and only for a drag whose class was "_none_"; activeClass
    /// is cleared whenever the entity exists.
    /// </summary>
    public void OnMenuDrop(int objectID)
    {
        EntityBase tEnt = PlayerEntities.GetByID(objectID);
        if (tEnt == null)
        {
            Debug.LogError("Draged upon something odd with ID " + objectID);
            return;
        }

        if (tEnt.WhoAmI == EntityTypes.FACTORY && MainMC.activeClass == "_none_")
            (tEnt as Entity).setJob(MainMC.activeItem);

        MainMC.activeClass = string.Empty;
    }

    /// <summary>
    /// Refreshes the view for the last tapped entity after an item change. A storage drag just
    /// updates the item panel. Nothing is redrawn while the tutorial has reached its call count or
    /// the NA window is open.
    /// </summary>
    public void RedrawSeed(bool inc)
    {
        if (MainMC.activeClass == "storage")
        {
            PlayerItems.visuals.Invoke("update");
            return;
        }

        if ((Traning.isActive && Traning.callCounter >= Traning.callNedded)
        || GUID.NAWind.GetMember("isOpen").GetBool())
            return;

        EntityBase tEnt = PlayerEntities.GetByID(MainMC.lastTap);

        if (tEnt == null || tEnt.WhoAmI == EntityTypes.SHOP)
            return;

        if (tEnt.WhoAmI == EntityTypes.GARDENBED)
        {
            // The trimmed item "empty" searches for a READY bed; any other item searches for an
            // IDLE one.
            if (MainMC.activeItem.Trim() != "empty")
                (tEnt as Entity).tryFindGardenBed(StateType.IDLE);
            else
                (tEnt as Entity).tryFindGardenBed(StateType.READY);
        }
        else if (tEnt.WhoAmI == EntityTypes.PLANT)
        {
            // Cut items close the seed menu for plants with negative maxDrops and click the plant
            // otherwise.
            if (MainMC.activeItem.StartsWith("cut_"))
            {
                if ((tEnt as Plant).maxDrops < 0)
                    GUID.seedMenu.Invoke("close");
                else
                    tEnt.OnClick();
            }
            else
            {
                (tEnt as Plant).tryFindPlant(StateType.READY);
            }
        }
        else if (tEnt.WhoAmI == EntityTypes.MOB)
        {
            Mobs.openWithFilter();
        }
        else if (tEnt.WhoAmI == EntityTypes.ANIMAL)
        {
            PlayerEntities.TapHandler((tEnt as Entity).nestID);
        }
        else if (tEnt.WhoAmI == EntityTypes.FACTORY)
        {
            (tEnt as Entity).openUp();
        }
        else
        {
            tEnt.OnClick();
        }
    }

    /// <summary>
    /// inc true toggles the friend menu. With the task menu open and a known friend ID, that friend
    /// becomes the worker of the factory at repID, or is removed if already assigned, and the menu
    /// then closes and redraws. An empty ID outside the tutorial shows the offline alert, starts
    /// login, or opens the invite menu.
    /// </summary>
    public void callFriend(bool inc, string txtID = "")
    {
        if (lfc + 0.1f > Time.time)
            return;
        lfc = Time.time;

        if (inc)
        {
            if (GUID.friendMenu.GetMember("isOpen").GetBool())
            {
                GUID.friendMenu.Invoke("close");
            }
            else
            {
                GUID.toFriendMenu(true);
                GUID.friendMenu.Invoke("update");
                GUID.friendMenu.Invoke("open");
            }
            return;
        }

        if (GUID.taskMenu.GetMember("isOpen").GetBool() && txtID != string.Empty)
        {
            EntityBase tEnt = PlayerEntities.GetByID(GUID.repID, EntityTypes.FACTORY);
            if (tEnt != null && tEnt.WhoAmI == EntityTypes.FACTORY
            && Friends.instance.friends.ContainsKey(txtID))
            {
                if ((tEnt as Entity).worker != txtID)
                    (tEnt as Entity).setWorker(txtID);
                else
                    (tEnt as Entity).removeWorker();
            }
            GUID.friendMenu.Invoke("close");
            GUID.toFriendMenu(false);
            GUID.friendMenu.Invoke("update");
            return;
        }

        if (txtID == string.Empty && !Traning.isActive)
        {
            if (!Onliner.isOnline)
                GUID.toAlert(1);
            else if (FBProc.instance.myAcc == null)
                FBProc.instance.login();
            else
                GUID.toInviteMenu();
        }
    }

    public void turnSound(bool inc)
    {
        SoundControl.soundOn = inc;
    }

    public void turnMusic(bool inc)
    {
        SoundControl.musicOn = inc;
    }

    /// <summary>
    /// langNum 1 selects "ru" and any other value "en". An unchanged language returns early;
    /// otherwise strings reload, the settings, shop and friend menus are rebuilt, and the player is
    /// marked for saving.
    /// </summary>
    public void changeLang(int langNum)
    {
        string langCode;

        if (langNum == 1)
            langCode = "ru";
        else
            langCode = "en";

        if (langCode == Language.curLang)
            return;

        Language.curLang = langCode;

        Language.doLoad(Language.curLang);
        GUID.toSettings();
        Shop.resetShop(null);
        GUID.toFriendMenu(false);
        Player.needResave = true;
    }

    public void connectFb(bool inc)
    {
        if (Traning.isActive)
            return;

        if (FBProc.instance.myAcc == null)
        {
            if (Onliner.isOnline)
                FBProc.instance.login();
            else
                GUID.toAlert(1);
        }
    }

    public void addSlot(int ID)
    {
        if (Traning.isActive)
            return;

        EntityBase tEnt = PlayerEntities.GetByID(ID, EntityTypes.FACTORY);

        if (tEnt == null || tEnt.WhoAmI != EntityTypes.FACTORY
        || (tEnt as Entity).stackSlotAvail >= (tEnt as Entity).StackSlotMax)
            return;

        Entity cEnt = (Entity)tEnt;

        // Each extra slot costs more: at stackSlotBase it costs (0 + 1) * 10 = 10 rubies, and two
        // slots above base it costs 30. A failed RemoveItem leaves the slot count unchanged.
        if (!PlayerItems.RemoveItem("ruby", (cEnt.stackSlotAvail - cEnt.stackSlotBase + 1) * 10, cEnt.Visuals, "Factory slot"))
            return;

        cEnt.stackSlotAvail++;

        cEnt.needResave = true;
        cEnt.openUp();
    }

    public void storageGrade(bool inc)
    {
        GUID.toRepairMenu();
    }

    public void itemBoost(int iconID)
    {
        // Acts only when the last NA window was of the grade type.
        if (GUID.lastNA == NAType.grade)
            GUID.buyAndRetry(iconID);
    }

    /// <summary>
    /// inc false plays the tourist at once; inc true schedules the hide 0.2 seconds ahead, unless
    /// one is already pending (touristHide &gt;= 0).
    /// </summary>
    public void ShopOpen(bool inc)
    {
        if (!inc)
        {
            GUID.playTourist(false);
            return;
        }

        if (Clocks.touristHide < 0f)
            Clocks.touristHide = Time.time + 0.2f;
    }

    public void ExitGame(bool inc)
    {
        if ( Game.gameName == Game.ANDROID_RESORT_NAME) {
            PushNotifications.instance.GenPushes();
        }
        Application.Quit();
    }

    public void ShopRemove(string itemName)
    {
        EntityBase tEnt = PlayerEntities.GetByID(GUID.repID);
        if (tEnt == null || tEnt.WhoAmI != EntityTypes.SHOP)
            return;

        int maxCargo;

        if ((tEnt as TownShop).isCar)
            maxCargo = CarPark.carIDs[tEnt.ID].maxCargo;
        else
            maxCargo = CarPark.instance.delivery.maxCargo;

        GUID.toShopMenu((tEnt as TownShop));
    }

    public void BankBuy(string item)
    {
        if (lfc + 0.1f > Time.time)
            return;
        lfc = Time.time;

        // The build named AMAZON_RESORT_NAME buys through its own listener; every other build uses
        // AMListener.
        if (Game.gameName == Game.AMAZON_RESORT_NAME)
        {
            AmazonIAPEventListener.instance.purchase(item);
            return;
        }
        AMListener.instance.purchase(item);
    }

    public void LevelUpClose(bool inc)
    {
        // Applies from level 5 when logged in and online: a checked cbFb box posts the new level,
        // otherwise the score is posted.
        if (Player.instance.level >= 5 && FBProc.instance.myAcc != null && Onliner.isOnline)
        {
            if (GUID.levelUp.GetMember("cbFb").GetMember("checked").GetBool())
                FBProc.instance.doPost("new level", Language.GetValue("POST_NEW_LEVEL", Player.instance.level.ToString()),
                                                    Language.GetValue("PICTURE_LEVEL"), Language.GetValue("LINK_LEVEL"), Language.GetValue("LINK_LEVEL_NAME"), Language.GetValue("LINK_LEVEL_CAPTION"), Language.GetValue("LINK_LEVEL_DESCRIPTION"));
            else
                FBProc.instance.PostScore();
        }

        if (Player.needLike && Player.tryLikeSession && Onliner.isOnline && Player.instance.level >= 5)
        {
            GUID.toRate();
        }
    }

    public void GoGoogle(bool inc)
    {
        if (inc)
            Player.instance.doRate();
    }

    public void BuyLastSeed(bool inc)
    {
        GUID.buyAndRetry(0);
    }

    public void AddFriends(Value toInvite)
    {
        if (!Onliner.isOnline)
        {
            GUID.toAlert(1);
            return;
        }

        string sendList = string.Empty;

        // At most 48 entries are read. Friends whose invite state is NONE are marked SENT and
        // joined with commas, such as "a,b,c"; if none qualify, no invite is sent.
        uint arCount = (uint)Mathf.Min(toInvite.GetArraySize(), 48);
        string curFriend;
        for (uint curPos = 0; curPos < arCount; curPos++)
        {
            curFriend = toInvite.GetElement(curPos).GetString();
            if (Friends.instance.friends.ContainsKey(curFriend) &&
                Friends.instance.friends[curFriend].inviteState == friendInviteState.NONE)
            {
                Friends.instance.friends[curFriend].inviteState = friendInviteState.SENT;
                sendList += (sendList == string.Empty ? string.Empty : ",") + curFriend;
            }
        }

        if (sendList != string.Empty)
            FBProc.instance.inviteFriends(sendList);
    }

    public void BonusClose(bool inc)
    {
        if (Player.bonusVisuals != null)
        {
            Player.bonusVisuals.goFly(0);
            Player.bonusVisuals = null;
        }
    }

    public void TrashFocus(bool inc)
    {
        // The magic icon number picks the camera target: 5 centers on a trash clip if one is
        // found, and 6 centers on premade[4].
        if (GUID.expBar.GetMember("imgMagic").GetMember("numIcon").GetInt() == 5)
        {
            Value resTarget = PlayerEntities.getSingleClip("tr_trash", -2);
            if (resTarget != null)
                CameraMovie.centerOn(resTarget);
        }
        else if (GUID.expBar.GetMember("imgMagic").GetMember("numIcon").GetInt() == 6)
        {
            CameraMovie.centerOn(PlayerEntities.premade[4]);
        }
    }
}
