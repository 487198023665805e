-- Chipmunk.lua: the module ScriptingHost requires when its Lua state starts or is reset.
-- It adds to the global Chipmunk table the helpers that scripts and the program call.

Chipmunk = Chipmunk or {}

luanet.load_assembly("Chipmunk.Plugins")

local PayloadType = luanet.import_type("Chipmunk.Plugins.Payload")
local VariableType = luanet.import_type("Chipmunk.Plugins.Variable")
local AssemblyType = luanet.import_type("System.Reflection.Assembly")

-- A new empty payload (DeviceID, EventString, Variables) for Controller:SendCommand/SendEvent.
function Chipmunk.Payload()
	return PayloadType()
end

-- A new payload variable, e.g. payload.Variables:Add(Chipmunk.Variable("ID", "12")).
function Chipmunk.Variable(name, value)
	return VariableType(name, value)
end

-- Loads the assembly file at path, so that luanet.import_type finds its types.
function luanet.load_assembly_from(path)
	local assembly = AssemblyType.LoadFrom(path)
	luanet.load_assembly(assembly.FullName)
	return assembly
end

local function literal(value)
	if type(value) == "string" then
		return string.format("%q", value)
	end
	return tostring(value)
end

local function key(k)
	if type(k) == "string" and string.match(k, "^[%a_][%w_]*$") then
		return k
	end
	return "[" .. literal(k) .. "]"
end

-- Returns table t as Lua text headed "name = {", nested tables indented. A table met again
-- (such as _G inside _G) is written as a comment naming where it was first shown.
function Chipmunk.ShowTable(t, name)
	local lines = {}
	local seen = {}

	local function show(tbl, label, path, indent)
		seen[tbl] = path
		table.insert(lines, indent .. label .. " = {")
		local keys = {}
		for k in pairs(tbl) do
			table.insert(keys, k)
		end
		table.sort(keys, function(a, b) return tostring(a) < tostring(b) end)
		for _, k in ipairs(keys) do
			local v = tbl[k]
			local childPath = path .. "." .. tostring(k)
			if type(v) == "table" then
				if seen[v] then
					table.insert(lines, indent .. "\t" .. key(k) .. " = {}, -- " .. seen[v])
				else
					show(v, key(k), childPath, indent .. "\t")
				end
			elseif type(v) == "string" or type(v) == "number" or type(v) == "boolean" then
				table.insert(lines, indent .. "\t" .. key(k) .. " = " .. literal(v) .. ",")
			else
				table.insert(lines, indent .. "\t-- " .. key(k) .. " (" .. type(v) .. ")")
			end
		end
		table.insert(lines, indent .. "}" .. (indent == "" and "" or ","))
	end

	show(t, name or "table", name or "table", "")
	return table.concat(lines, "\n")
end

return Chipmunk
