{version}2
{bitmap}0
{filename}T:/sprites/objects1_stone.png
{bitmap}1
{filename}T:/sprites/objects1_stone_kick.png
{bitmap}2
{filename}T:/sprites/objects1_tube.png
{bitmap}3
{filename}T:/sprites/objects1_lift.png
{bitmap}4
{filename}T:/sprites/objects1_launcher.png
{bitmap}5
{filename}T:/sprites/objects1_bomb.png
{bitmap}6
{filename}T:/sprites/objects1_egg.png
{bitmap}7
{filename}T:/sprites/bomb_spark.png
{bitmap}8
{filename}T:/sprites/bomb_flash.png
{bitmap}9
{filename}T:/sprites/explosion.png
{bitmap}10
{filename}T:/sprites/door_blue.png
{bitmap}11
{filename}T:/sprites/door_red.png
{bitmap}12
{filename}T:/sprites/door_green.png
{bitmap}13
{filename}T:/sprites/coin.png
{bitmap}14
{filename}T:/sprites/heart_full.png
{bitmap}15
{filename}T:/sprites/heart_empty.png
{macroSprite}0
{Name}stone
{subSprite}0 0 16 16 -8 -16 0 0
{/macroSprite}
{macroSprite}1
{Name}tubeUL
{subSprite}0 0 8 12 -4 -16 0 2
{subSprite}0 0 12 8 -8 -12 0 2
{/macroSprite}
{macroSprite}2
{Name}tubeUR
{subSprite}0 0 8 12 -4 -16 0 2
{subSprite}0 0 12 8 -4 -12 0 2
{/macroSprite}
{macroSprite}3
{Name}tubeDL
{subSprite}0 0 8 12 -4 -12 0 2
{subSprite}0 0 12 8 -8 -12 0 2
{/macroSprite}
{macroSprite}4
{Name}tubeDR
{subSprite}0 0 8 12 -4 -12 0 2
{subSprite}0 0 12 8 -4 -12 0 2
{/macroSprite}
{macroSprite}5
{Name}lift
{subSprite}0 0 32 8 -16 -8 0 3
{/macroSprite}
{macroSprite}6
{Name}launcherUp
{subSprite}0 0 16 12 -8 -12 0 4
{subSprite}0 0 8 4 -4 -16 0 4
{/macroSprite}
{macroSprite}7
{Name}launcherRight
{subSprite}0 0 12 16 -8 -16 0 4
{subSprite}0 0 4 8 4 -12 0 4
{/macroSprite}
{macroSprite}8
{Name}launcherDown
{subSprite}0 0 16 12 -8 -16 0 4
{subSprite}0 0 8 4 -4 -4 0 4
{/macroSprite}
{macroSprite}9
{Name}launcherLeft
{subSprite}0 0 12 16 -4 -16 0 4
{subSprite}0 0 4 8 -8 -12 0 4
{/macroSprite}
{macroSprite}10
{Name}bomb
{subSprite}0 0 12 12 -6 -12 0 5
{subSprite}0 0 2 4 -1 -16 0 5
{/macroSprite}
{macroSprite}11
{Name}expl1
{subSprite}0 0 12 12 -6 -6 0 9
{/macroSprite}
{macroSprite}12
{Name}expl2
{subSprite}0 0 16 16 -8 -8 0 9
{/macroSprite}
{macroSprite}13
{Name}expl3
{subSprite}0 0 20 20 -10 -10 0 9
{/macroSprite}
{macroSprite}14
{Name}doorBlue
{subSprite}0 0 16 48 -8 -48 0 10
{/macroSprite}
{macroSprite}15
{Name}doorRed
{subSprite}0 0 16 48 -8 -48 0 11
{/macroSprite}
{macroSprite}16
{Name}doorGreen
{subSprite}0 0 16 48 -8 -48 0 12
{/macroSprite}
{macroSprite}17
{Name}tubeV
{subSprite}0 0 8 16 -4 -16 0 2
{/macroSprite}
{macroSprite}18
{Name}tubeH
{subSprite}0 0 16 8 -8 -12 0 2
{/macroSprite}
{macroSprite}19
{Name}stoneKick
{subSprite}0 0 16 16 -8 -16 0 1
{/macroSprite}
{macroSprite}20
{Name}coin
{subSprite}0 0 12 12 -6 -14 0 13
{/macroSprite}
{macroSprite}21
{Name}heartFull
{subSprite}0 0 16 16 0 0 0 14
{/macroSprite}
{macroSprite}22
{Name}unused22
{subSprite}0 0 8 8 -4 -8 0 0
{/macroSprite}
{macroSprite}23
{Name}heartEmpty
{subSprite}0 0 16 16 0 0 0 15
{/macroSprite}
{macroSprite}24
{Name}egg
{subSprite}0 0 12 14 -6 -14 0 6
{/macroSprite}
{macroSprite}25
{Name}fuse1
{subSprite}0 0 12 12 -6 -12 0 5
{subSprite}0 0 4 4 -2 -16 0 7
{/macroSprite}
{macroSprite}26
{Name}fuse2
{subSprite}0 0 12 12 -6 -12 0 5
{subSprite}0 0 2 2 -1 -14 0 7
{/macroSprite}
{macroSprite}27
{Name}fuse3
{subSprite}0 0 12 12 -6 -12 0 8
{subSprite}0 0 4 4 -2 -16 0 7
{/macroSprite}
{macroSprite}28
{Name}bombExpand
{subSprite}0 0 16 14 -8 -14 0 5
{/macroSprite}
{macroSprite}29
{Name}unused29
{subSprite}0 0 8 8 -4 -8 0 0
{/macroSprite}
{macroSprite}30
{Name}unused30
{subSprite}0 0 8 8 -4 -8 0 0
{/macroSprite}
{macroSprite}31
{Name}unused31
{subSprite}0 0 8 8 -4 -8 0 0
{/macroSprite}
{macroSprite}32
{Name}expl4
{subSprite}0 0 16 16 -8 -8 0 9
{/macroSprite}
{macroSprite}33
{Name}expl5
{subSprite}0 0 10 10 -5 -5 0 9
{/macroSprite}
{macroSprite}34
{Name}unused34
{subSprite}0 0 8 8 -4 -8 0 0
{/macroSprite}
{macroSprite}35
{Name}doorPartVBlue
{subSprite}0 0 16 16 0 0 0 10
{/macroSprite}
{macroSprite}36
{Name}doorPartHBlue
{subSprite}0 0 16 16 0 0 0 10
{/macroSprite}
{macroSprite}37
{Name}doorPartVRed
{subSprite}0 0 16 16 0 0 0 11
{/macroSprite}
{macroSprite}38
{Name}doorPartHRed
{subSprite}0 0 16 16 0 0 0 11
{/macroSprite}
{/macroSpriteList}
{seq}0
{name}Stay
{frame}28 99 0
{frame}10 99 0
{/seq}
{seq}1
{name}Walk
{frame}25 480 256
{frame}26 480 256
{frame}25 480 256
{frame}26 480 256
{frame}25 480 256
{frame}27 480 256
{/seq}
{seq}2
{name}jump
{frame}26 480 256
{frame}25 480 256
{frame}26 480 256
{frame}25 480 256
{frame}27 480 256
{frame}27 480 256
{/seq}
{seq}3
{name}Fall
{frame}10 1000 0
{/seq}
