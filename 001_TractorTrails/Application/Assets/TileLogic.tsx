<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" name="TileLogic" tilewidth="128" tileheight="128" tilecount="16" columns="4">
 <image source="TileLogic@2x.png" width="512" height="512"/>
 <tile id="12"><properties><property name="type" value="Field"/><property name="prop" value="Coin"/></properties></tile>
 <tile id="13"><properties><property name="type" value="Field"/><property name="prop" value="Star"/></properties></tile>
 <tile id="14"><properties><property name="type" value="Blocked"/><property name="prop" value="Tree"/></properties></tile>
 <tile id="15"><properties><property name="type" value="Blocked"/><property name="prop" value="Tree"/><property name="secretNest" value="true"/></properties></tile>
</tileset>
